/*
 * Loads a plugin's XML skin and turns its named entries into GDI+ fonts, brushes and colours, and
 * into images drawn from composite definitions. Every lookup searches the plugin's own skin
 * document first, then the base skin, then the standard base skin. The base skin comes from the
 * plugin helper's skin root, and the standard base skin from the default skin directory. A
 * composite image is rendered by walking the child elements of a CompositeImage node and drawing
 * each one by element name. Values starting with '@' are taken from a caller-supplied parameter
 * table. Fonts, brushes, decoded files and rendered composites are cached per instance, while the
 * skin directories and the anti-alias and FPU switches are static and must be set before instances
 * are built.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Globalization;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Drawing.Text;

namespace CALRILOR.Public
{
	// ---------------------------------------------------------
	// Generic skin helper class
	// ---------------------------------------------------------
	public class SkinHelper 
	{
		/// <summary>
		/// Static, so disableAntiAlias changes composite rendering for every instance at once; it
		/// is read each time getNamedImageNonCached starts drawing.
		/// </summary>
		private static bool doAntiAlias = true;

		/// <summary>
		/// Maps source text to translated text for getTranslation. Misses are stored too, mapping a
		/// text to itself, so each text scans the language file at most once per instance.
		/// </summary>
		private Hashtable translations;
		/// <summary>
		/// Keyed by TextStyle name; filled by getNamedFont and emptied by ClearCache.
		/// </summary>
		private Hashtable fontCache;
		/// <summary>
		/// Keyed by TextStyle name; holds the solid brushes built by getNamedFontBrush.
		/// </summary>
		private Hashtable fontBrushCache;
		/// <summary>
		/// Shared by both getNamedBrush lookups: the rectangle overload keys by name plus the
		/// rectangle's text, the default-brush overload by the bare name.
		/// </summary>
		private Hashtable namedBrushCache;
		/// <summary>
		/// Holds two kinds of entry: "FILE:"-prefixed keys for decoded image files, which stay
		/// until ClearCache, and generateKeyName keys for rendered composites, which getNamedImage
		/// drops whenever the minute changes.
		/// </summary>
		private Hashtable imageCache;
		/// <summary>
		/// Date plus short time of the last getNamedImage call; null at first, so the first call
		/// always records the minute.
		/// </summary>
		private string imageCacheMinute = null;

		/// <summary>
		/// Static; when true, getNamedFont calls FixFPU.ResetFPU before each Font it constructs.
		/// </summary>
		private static bool fixFPUMode = false;
		/// <summary>
		/// The plugin's own skin, searched first by every lookup; left null only by the XmlDocument
		/// constructor when it is given null.
		/// </summary>
		private XmlDocument document = null;
		/// <summary>
		/// BaseSkin.xml under the plugin helper's skin root, second in lookup order, and the source
		/// of the Default text style read in Initialize.
		/// </summary>
		private XmlDocument baseSkinDocument = null;
		/// <summary>
		/// BaseSkin.xml from the default skin directory, last in lookup order; the element
		/// rectangle, position and size lookups stop at the base skin and never read it.
		/// </summary>
		private XmlDocument standardBaseSkinDocument = null;
		private XmlDocument translationsDocument = null;
		/// <summary>
		/// Folder the skin document was loaded from: the active skin's plugin folder, or the
		/// default skin's plugin folder after CtorShared falls back.
		/// </summary>
		private string resourceDirectory = "";
		/// <summary>
		/// Always the active skin's plugin folder, even after a fallback; image paths use it when a
		/// composite is found outside the plugin's own document, and DrawImage uses it for ".."
		/// file names.
		/// </summary>
		private string originalResourceDirectory = "";
		private string requiredVersion = null;
		/// <summary>
		/// Set only when CtorShared loaded from the default directory; DrawImage then resolves file
		/// names containing ".." against originalResourceDirectory.
		/// </summary>
		private bool usingDefaultDirectory = false;
		/// <summary>
		/// Scratch bitmaps handed out by getTemporaryBitmapFromCache; nothing here removes entries,
		/// and ClearCache leaves this list as it is.
		/// </summary>
		private System.Collections.ArrayList temporaryBitmapCache = new System.Collections.ArrayList();
		private Font defaultFont;
		private Brush defaultFontBrush;

		/// <summary>
		/// Used when a TextStyle omits an attribute. When the base skin exists, Initialize resets
		/// these and then overrides them from its Default style. The size must parse as a whole
		/// number.
		/// </summary>
		private string defaultFontTypeFace = "Courier";
		private string defaultFontColour = "Red";
		private string defaultFontSize = "8";
		private string defaultFontStyle = "Bold";

		/// <summary>
		/// Set by Initialize from the registry; getTranslation writes each new text to the log only
		/// while this is true.
		/// </summary>
		private bool logTranslations;
		/// <summary>
		/// Static and created at most once per process, so all instances write to one shared log
		/// file.
		/// </summary>
		private static StreamWriter translationLogWriter = null;
		/// <summary>
		/// Static list of texts already written to the log, so each text is logged once per process
		/// whichever instance sees it.
		/// </summary>
		private static ArrayList knownTranslationsList = new ArrayList();

		/// <summary>
		/// The constructors read both directories, so setSkinDirectories must run before an
		/// instance is built for it to take effect.
		/// </summary>
		private static string activeSkinDirectory = @"C:\Program Files\solridor\calrilor\skin\Blue\";
		private static string defaultSkinDirectory = @"C:\Program Files\solridor\calrilor\skin\Blue\";
		
		public static void setFixFPUMode(bool mode)
		{
			// Affects only fonts created afterwards, because fonts already in fontCache are reused
			// as they are.
			fixFPUMode = mode;
		}

		public static void setSkinDirectories(string activeDirectory, string defaultDirectory)
		{
			// A trailing backslash is appended when missing, so the constructors can concatenate
			// plugin and file names directly. For example, "Skins\Red" becomes "Skins\Red\".
			activeSkinDirectory = activeDirectory;
			if(!activeSkinDirectory.EndsWith("\\"))
			{
				activeSkinDirectory+="\\";
			}
			defaultSkinDirectory = defaultDirectory;
			if(!defaultSkinDirectory.EndsWith("\\"))
			{
				defaultSkinDirectory+="\\";
			}


		}

		public static void disableAntiAlias()
		{
			// There is no call to turn anti-aliasing back on; the setting holds for the rest of
			// the process.
			doAntiAlias = false;
		}

		public SkinHelper(string pluginName, string skinFileName, string requiredVersion)
		{
			// A null or empty requiredVersion skips the version check in CtorShared.
			CtorShared(pluginName, skinFileName, requiredVersion);

		}


		public SkinHelper(string pluginName, string skinFileName)
		{
			// The empty version string makes CtorShared skip the version check.
			CtorShared(pluginName, skinFileName, "");
		}

		private void CtorShared(string pluginName, string skinFileName, string requiredVersion)
		{
			// Set before the file test so that it names the active skin's folder even when loading
			// falls back to the default directory.
			originalResourceDirectory = activeSkinDirectory + pluginName + "\\";

			document = null;
			string skinFilePath = activeSkinDirectory + pluginName + "\\" + skinFileName;
			if(File.Exists(skinFilePath))
			{
				Logger.Verbose("Initializing skin helper for: " + skinFilePath);
				resourceDirectory = activeSkinDirectory + pluginName + "\\";
				document = new XmlDocument();
				document.Load(skinFilePath);
				// Only a non-empty requiredVersion is compared with /settings/Version. A mismatch
				// discards the loaded document, so the default skin's copy is used instead.
				if(requiredVersion != null)
				{
					if(requiredVersion != "")
					{
						XmlNode versionNode = document.SelectSingleNode(@"/settings/Version");
						// A skin without a Version node counts as "unknown", which matches only a
						// required version of exactly that text.
						string version = "unknown";
						if(versionNode!=null)
						{
							version = versionNode.InnerText;
						}
						if(version == requiredVersion)
						{
							Logger.Verbose("Plugin required skin version '" + requiredVersion + "'. Actual skin version is '" + version + "'. MATCH");
						}
						else
						{
							Logger.Verbose("Plugin required skin version '" + requiredVersion + "'. Actual skin version is '" + version + "'. No match... using standard skin instead.");
							// Clearing document sends control into the fallback branch below,
							// which loads the same file name from the default skin directory.
							document = null;
						}
					}
				}
			}
			// Reached both when the active skin lacks the file and when its version did not match;
			// the log line reads "not found" in both cases.
			if(document==null) 
			{
				Logger.Verbose("Skin file not found: " + skinFilePath);
				Logger.Verbose("...about to check default skin");

				skinFilePath = defaultSkinDirectory + pluginName + "\\" + skinFileName;
				if(File.Exists(skinFilePath))
				{
					Logger.Verbose("Initializing skin helper for: " + skinFilePath);
					resourceDirectory = defaultSkinDirectory + pluginName + "\\";
					usingDefaultDirectory = true;
					document = new XmlDocument();
					document.Load(skinFilePath);
				}
				else
				{
					Logger.Verbose("Arrrggh!! not found there either...mayday mayday...going down....   " + skinFilePath);
					// With no file in either directory the constructor throws, so no instance
					// exists without a loaded document on this path.
					throw new Exception("Skin file not found: " + skinFilePath);
				}
			}
			// Runs only after a document is loaded, because Initialize builds the caches and base
			// skins that every lookup relies on.
			Initialize();
		}


		/// <summary>
		/// Uses an already parsed document. A null document skips the directory setup, leaving both
		/// directories as empty strings, but Initialize still runs.
		/// </summary>
		public SkinHelper(XmlDocument document, string resourceDirectory) 
		{
			if(document != null)
			{
				this.document = document;
				// Adds a trailing backslash so image file names can be appended directly.
				if(!resourceDirectory.EndsWith("\\"))
				{
					resourceDirectory += "\\";
				}
				this.resourceDirectory = resourceDirectory;
				this.originalResourceDirectory = resourceDirectory;
			}
			Initialize();
		}

		public XmlDocument getBackingDocument()
		{
			return document;
		}

		public string getResourceDirectory()
		{
			return resourceDirectory;
		}

		/// <summary>
		/// Creates empty caches and loads the language file. It reads the translation-logging
		/// switch from the registry and loads both base skins. The base skins load only when a
		/// plugin helper is available.
		/// </summary>
		private void Initialize()
		{
			fontCache = new Hashtable();
			fontBrushCache = new Hashtable();
			namedBrushCache = new Hashtable();
			imageCache =  new Hashtable();
			translations =  new Hashtable();

			// The relative name is resolved against the process's current directory, not against
			// the skin folders.
			if(File.Exists("language.xml"))
			{
				translationsDocument = new XmlDocument();
				translationsDocument.Load("language.xml");
			}


			logTranslations = false;
			// CreateSubKey opens the key or creates it if it is absent. A missing LogTranslations
			// value reads as 0, and logging is enabled only for the value 1.
			RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"Software\solridor");
			int translogval = (int)rk.GetValue("LogTranslations", 0);
			if(translogval == 1)
			{
				logTranslations = true;
				// The writer is static, so only the first instance that enables logging opens the
				// file. If opening fails, only this instance's flag is cleared.
				if(translationLogWriter == null)
				{
					try
					{
						translationLogWriter = File.CreateText(@"c:\translate.txt");
					}
					catch(Exception)
					{
						Logger.Verbose(@"Unable to open c:\translate.txt. Logging disabled.");
						logTranslations = false;
					}
				}
			}
			if(PluginHelperFactory.getPluginHelper() != null)
			{
				// The plugin helper supplies the root; "\BaseSkin.xml" is appended to it.
				string baseSkinDocumentName = PluginHelperFactory.getPluginHelper().GetSkinRootDirectory() + "\\BaseSkin.xml";
				// A root starting with ".\" is rebased onto the install directory by dropping
				// those two characters and prefixing the install directory.
				if(baseSkinDocumentName.StartsWith(@".\"))
				{
					baseSkinDocumentName = PluginHelperFactory.getPluginHelper().GetInstallDirectory() + baseSkinDocumentName.Substring(2);
				}
				if(File.Exists(baseSkinDocumentName))
				{
					baseSkinDocument = new XmlDocument();
					baseSkinDocument.Load(baseSkinDocumentName);
					// Reset to the literal defaults first so the Default style only overrides the
					// attributes it actually has.
					defaultFontTypeFace = "Courier";
					defaultFontColour = "Red";
					defaultFontSize = "8";
					defaultFontStyle = "Bold";
					XmlNode defaultNode  =baseSkinDocument.SelectSingleNode(@"/settings/TextStyles/TextStyle[@name=""Default""]");
					if(defaultNode != null)
					{
						if(defaultNode.Attributes.GetNamedItem("typeFace") != null) 
						{
							defaultFontTypeFace = defaultNode.Attributes.GetNamedItem("typeFace").InnerText;
						}
						if(defaultNode.Attributes.GetNamedItem("color") != null) 
						{
							defaultFontColour = defaultNode.Attributes.GetNamedItem("color").InnerText;
						}
						if(defaultNode.Attributes.GetNamedItem("size") != null) 
						{
							defaultFontSize = defaultNode.Attributes.GetNamedItem("size").InnerText;
						}
						if(defaultNode.Attributes.GetNamedItem("style") != null) 
						{
							defaultFontStyle = defaultNode.Attributes.GetNamedItem("style").InnerText;
						}
					}
				}
				// Loaded independently of the base skin above; both need a plugin helper, but
				// either may be missing on its own.
				if(File.Exists(defaultSkinDirectory + "BaseSkin.xml"))
				{
					standardBaseSkinDocument = new XmlDocument();
					standardBaseSkinDocument.Load(defaultSkinDirectory + "BaseSkin.xml");
				}
			}
		}

		public void ClearCache()
		{
			// Drops fonts, brushes and all images, including decoded files, so the next lookups
			// rebuild them from the documents. Translations and temporary bitmaps are kept.
			fontCache = new Hashtable();
			fontBrushCache = new Hashtable();
			namedBrushCache = new Hashtable();
			imageCache =  new Hashtable();
		}

		public XmlNode getNode(string xpath)
		{
			// Searches only the plugin's own document, with no fallback to the base skins. A miss
			// is logged and null is returned.
			XmlNode node = document.SelectSingleNode(xpath);
			if(node == null)
			{
				Logger.Error("Unable to find node: " + xpath);
			}
			return node;
		}

		public string getTranslation(string text)
		{
			// Logging happens before the translation check, so texts are recorded even when no
			// language file exists; each text is written in double quotes.
			if(logTranslations && !knownTranslationsList.Contains(text))
			{
				knownTranslationsList.Add(text);
				translationLogWriter.WriteLine("\"" + text + "\"");
				translationLogWriter.Flush();

			}

			// Without a language file every text comes back unchanged and nothing is cached.
			if(translationsDocument == null)
			{
				return text;
			}
			if(translations.ContainsKey(text)) 
			{
				return (string)translations[text];
			}
			string translation = text;
			try
			{
				XmlNode child = null;
				// Linear scan: the first translate node whose originalText equals the text exactly
				// wins. Nodes without that attribute are skipped.
				foreach(XmlNode candidate in translationsDocument.SelectNodes(@"/language/translate"))
				{
					XmlNode originalText = candidate.Attributes.GetNamedItem("originalText");
					if(originalText != null && originalText.InnerText == text)
					{
						child = candidate;
						break;
					}
				}
				if(child != null)
				{
					// A matching node without translatedText throws here; the empty catch then
					// leaves translation equal to the original text.
					translation = child.Attributes.GetNamedItem("translatedText").InnerText;
				}
			}
			catch(Exception)
			{
			}
			// Both hits and misses are cached. For example, a text with no entry maps to itself,
			// so later calls skip the scan.
			translations[text] = translation;
			return translation;
		}

		// -----------------------------
		// Large image composition
		// -----------------------------
		public Bitmap getTemporaryBitmapFromCache(int width, int height, int requiredInstance)
		{
			Bitmap LBitmap = null;
			int instance = 0;

			// Returns the requiredInstance-th cached bitmap of exactly this size, counting from 0.
			// For example, with two 100x50 bitmaps cached, instance 1 returns the second one and
			// instance 2 creates a third. Callers asking for different instances therefore get
			// distinct bitmaps to draw into at the same time.
			foreach(Bitmap image in temporaryBitmapCache)
			{
				if(image.Width == width && image.Height == height)
				{
					if(requiredInstance == instance)
					{
						LBitmap = image;
						break;
					}
					instance++;
				}
			}

			if(LBitmap == null)
			{
				// The new bitmap is appended to the list, so later calls with the same size and
				// instance number find and reuse it.
				LBitmap = new Bitmap(width, height);
				temporaryBitmapCache.Add(LBitmap);
			}

			return LBitmap;
		}

		// ---------------------
		// Retrieve named font
		// ---------------------
		public Font getNamedFont(string name)
		{
			// Only the first call for a style name builds a Font; later calls return the same
			// cached object, so callers must not dispose it.
			if(!fontCache.ContainsKey(name))
			{
				string xpath = @"/settings/TextStyles/TextStyle[@name=""" + name + @"""]";
				XmlNode node  =document.SelectSingleNode(xpath);

				if(node == null)
				{
					if(baseSkinDocument != null)
					{
						node = baseSkinDocument.SelectSingleNode(xpath);
					}
					if(node == null && standardBaseSkinDocument != null)
					{
						node = standardBaseSkinDocument.SelectSingleNode(xpath);
					}
					// When no document defines the style, the error is logged and a fresh Courier
					// 8 font is returned. That font is not cached, so each call logs again.
					if(node == null)
					{
						Logger.Error("Unable to find font node: " + xpath);
						return new Font("Courier", 8);
					}
				}

				string namedTypeFace = defaultFontTypeFace;
				if(node.Attributes.GetNamedItem("typeFace") != null) 
				{
					namedTypeFace = node.Attributes.GetNamedItem("typeFace").InnerText;
				}

				// int.Parse accepts only whole numbers, so a size such as "8.5" throws a
				// FormatException.
				int namedSize = int.Parse(defaultFontSize);
				if(node.Attributes.GetNamedItem("size") != null) 
				{
					namedSize = int.Parse(node.Attributes.GetNamedItem("size").InnerText);
				}

				string namedStyle = defaultFontStyle;
				if(node.Attributes.GetNamedItem("style") != null) 
				{
					namedStyle = node.Attributes.GetNamedItem("style").InnerText;
				}

				// Only "bold" and "italic" or "italics", in any case, are recognised; any other
				// style text gives a regular font.
				FontStyle fontStyle = FontStyle.Regular;
				if(namedStyle.ToLower().Equals("bold")) 
				{
					fontStyle = FontStyle.Bold;
				}
				else if(namedStyle.ToLower().Equals("italics") || namedStyle.ToLower().Equals("italic"))
				{
					fontStyle = FontStyle.Italic;
				}

				if(fixFPUMode)
				{
					FixFPU.ResetFPU();
				}

				// The Font constructor takes the size in points.
				fontCache[name] = new Font(namedTypeFace, namedSize, fontStyle);
			}
			return (Font)fontCache[name];
		}

		// -----------------------------
		// Load files without locking
		// -----------------------------
		public static Image loadImageFromFile(string filename)
		{
			Image image  = null;
			try
			{
				if(File.Exists(filename))
				{
					// The clone is taken before the original is disposed, so the returned image no
					// longer depends on the file. A missing file or a failed load returns null,
					// and a failure is also logged as a warning.
					Image theImage = Image.FromFile(filename);
					image = (Image)theImage.Clone();
					theImage.Dispose();
				}
			}
			catch(Exception e)
			{
				Logger.Warning(@"Unexpected error in SkinHelper.loadImageFromFile(" + filename + @"): " + e.ToString());
			}
			return image;
		}


		// ---------------------
		// Retrieve named brush
		// ---------------------
		public Brush getNamedFontBrush(string name)
		{
			// The style is looked up in the same three documents as getNamedFont; only the color
			// attribute is used.
			if(!fontBrushCache.ContainsKey(name))
			{
				string xpath = @"/settings/TextStyles/TextStyle[@name=""" + name + @"""]";
				XmlNode node  =document.SelectSingleNode(xpath);

				if(node == null)
				{
					if(baseSkinDocument != null)
					{
						node = baseSkinDocument.SelectSingleNode(xpath);
					}
					if(node == null && standardBaseSkinDocument != null)
					{
						node = standardBaseSkinDocument.SelectSingleNode(xpath);
					}
					if(node == null)
					{
						Logger.Error("Unable to find brush node: " + xpath);
						// Brushes.White is a shared system brush and is not cached, so a missing
						// style is logged on every call.
						return Brushes.White;
					}
				}

				string namedColour = defaultFontColour;
				if(node.Attributes.GetNamedItem("color") != null) 
				{
					namedColour = node.Attributes.GetNamedItem("color").InnerText;
				}

				// The colour text goes through getNamedColor, so it may be a hex value, a Color
				// property name or another NamedColor.
				Color namedColor = this.getNamedColor(namedColour);

				Brush brush = new SolidBrush(namedColor);

				fontBrushCache[name] = brush;

				
			}
			return (Brush)fontBrushCache[name];
		}

		// ---------------------
		// Retrieve named brush
		// ---------------------
		public Brush getNamedBrush(string name, Rectangle rect)
		{
			// The rectangle is part of the key because gradient geometry depends on it. For
			// example, "Title" with Rectangle(0,0,10,20) becomes
			// "Title{X=0,Y=0,Width=10,Height=20}".
			string keyName = name + rect.ToString();
			if(!namedBrushCache.ContainsKey(keyName))
			{
				string xpath = @"/settings/NamedColors/NamedColor[@name=""" + name + @"""]";
				XmlNode node  =document.SelectSingleNode(xpath);

				if(node == null)
				{
					if(baseSkinDocument != null)
					{
						node = baseSkinDocument.SelectSingleNode(xpath);
					}
					if(node == null && standardBaseSkinDocument != null)
					{
						node = standardBaseSkinDocument.SelectSingleNode(xpath);
					}
					if(node == null)
					{
						Logger.Error("Unable to find brush node: " + xpath);
						return Brushes.White;
					}
				}

				// NamedColor nodes must carry a color attribute; the value is parsed below as
				// either a gradient or a single colour.
				string colorText = node.Attributes.GetNamedItem("color").InnerText;

				// The gradient format is "[Mode][SigmaBell-...]:colour1-colour2". The mode prefix
				// picks the direction, with Horizontal as the default.
				if(colorText.IndexOf(":")!=-1)
				{
					// The mode is found by StartsWith on the whole text, so any other prefix
					// before ':' gives Horizontal.
					LinearGradientMode lgm = LinearGradientMode.Horizontal;
					if(colorText.StartsWith("Vertical"))
					{
						lgm = LinearGradientMode.Vertical;
					}
					else if(colorText.StartsWith("ForwardDiagonal"))
					{
						lgm = LinearGradientMode.ForwardDiagonal;
					}
					else if(colorText.StartsWith("BackwardDiagonal"))
					{
						lgm = LinearGradientMode.BackwardDiagonal;
					}
					string color1Text = colorText.Substring(colorText.IndexOf(":") + 1);
					bool sigmaBell = false;
					// A second ':' marks a shape prefix. For example,
					// "Vertical:SigmaBell-1:Red-Blue" leaves "SigmaBell-1:Red-Blue". The text
					// before its first '-' is "SigmaBell", so the bell shape is set and "Red-Blue"
					// remains.
					if(color1Text.IndexOf(":") != -1)
					{
						if(color1Text.Substring(0, color1Text.IndexOf("-"))== "SigmaBell")
						{
							sigmaBell = true;
						}
						color1Text = color1Text.Substring(color1Text.IndexOf(":") + 1);
					}
					
					// The two colours are split at the first '-'. For example, "Red-Blue" gives
					// Red and Blue, each resolved through getNamedColor.
					Color color1 = this.getNamedColor(color1Text.Substring(0, color1Text.IndexOf("-")));
					Color color2 = this.getNamedColor(color1Text.Substring(color1Text.IndexOf("-") + 1));
					
					// A zero-width rectangle returns Brushes.Transparent before any gradient brush
					// is built.
					if(rect.Width == 0)
					{
						return Brushes.Transparent;
					}

					// Gradient brushes are returned without being stored in namedBrushCache, so
					// each call builds a new brush.
					LinearGradientBrush tmpbrush= new LinearGradientBrush(rect, color1, color2, lgm);
					if(sigmaBell== true)
					{
						// SetSigmaBellShape(0.5f, 0.5f) peaks the blend at the middle of the
						// rectangle with full intensity, fading to color1 at both ends.
						tmpbrush.SetSigmaBellShape(0.5f, 0.5f);
					}

					return tmpbrush;
				}
				// Only solid colours reach the cache under the name-plus-rectangle key.
				Color color = getNamedColor(colorText);

				namedBrushCache[keyName] = new SolidBrush(color);

				
			}
			return (Brush)namedBrushCache[keyName];
		}

		// ---------------------
		// Retrieve named brush
		// ---------------------
		public Brush getNamedBrush(string name)
		{
			// Brushes.White is the brush returned when no document defines the name.
			return this.getNamedBrush(name, Brushes.White);
		}

		// ---------------------
		// Retrieve named brush
		// ---------------------
		public Brush getNamedBrush(string name, Brush defaultBrush)
		{
			// Keys by the bare name, so the first call fixes the brush for that name in this
			// instance until ClearCache.
			if(!namedBrushCache.ContainsKey(name))
			{
				string xpath = @"/settings/NamedColors/NamedColor[@name=""" + name + @"""]";
				XmlNode node  =document.SelectSingleNode(xpath);

				if(node == null)
				{
					if(baseSkinDocument != null)
					{
						node = baseSkinDocument.SelectSingleNode(xpath);
					}
					if(node == null && standardBaseSkinDocument != null)
					{
						node = standardBaseSkinDocument.SelectSingleNode(xpath);
					}
					if(node == null)
					{
						Logger.Error("Unable to find brush node: " + xpath);
						// The caller's default is returned without caching, so a missing name is
						// looked up and logged again on each call.
						return defaultBrush;
					}
				}

				string colorText = node.Attributes.GetNamedItem("color").InnerText;
				if(colorText.IndexOf(":")!=-1)
				{
					// No SigmaBell handling here; any text with ':' is treated as
					// mode:colour1-colour2.
					LinearGradientMode lgm = LinearGradientMode.Horizontal;
					if(colorText.StartsWith("Vertical"))
					{
						lgm = LinearGradientMode.Vertical;
					}
					else if(colorText.StartsWith("ForwardDiagonal"))
					{
						lgm = LinearGradientMode.ForwardDiagonal;
					}
					else if(colorText.StartsWith("BackwardDiagonal"))
					{
						lgm = LinearGradientMode.BackwardDiagonal;
					}
					string color1Text = colorText.Substring(colorText.IndexOf(":") + 1);
					Color color1 = getNamedColor(color1Text.Substring(0, color1Text.IndexOf("-")));
					Color color2 = getNamedColor(colorText.Substring(colorText.IndexOf("-") + 1));
					// The gradient spans a fixed 50 by 50 square at the origin.
					// LinearGradientBrush tiles by default, so the gradient repeats every 50
					// pixels wherever it is painted.
					namedBrushCache[name] = new LinearGradientBrush(new Rectangle(0, 0, 50, 50), color1, color2, lgm); 

				}
				else
				{
					namedBrushCache[name] = new SolidBrush(getNamedColor(colorText));
				}
				
			}
			return (Brush)namedBrushCache[name];
		}

		// ---------------------
		// Retrieve named colour
		// ---------------------
		public Color getNamedColor(string colorName)
		{
			// colorName must be non-empty, since its first character is read. A leading '#' is
			// parsed as hex: 7 characters as RRGGBB, otherwise as AARRGGBB. For example, "#FF8000"
			// gives red 255, green 128 and blue 0.
			if(colorName[0]=='#')
			{
				if(colorName.Length == 7)
				{
					int r, g, b;
					r = int.Parse(colorName.Substring(1,2), NumberStyles.HexNumber);
					g = int.Parse(colorName.Substring(3,2), NumberStyles.HexNumber);
					b = int.Parse(colorName.Substring(5,2), NumberStyles.HexNumber);
					return Color.FromArgb(r, g, b);

				}
				else
				{
					int r, g, b, a;
					a = int.Parse(colorName.Substring(1,2), NumberStyles.HexNumber);
					r = int.Parse(colorName.Substring(3,2), NumberStyles.HexNumber);
					g = int.Parse(colorName.Substring(5,2), NumberStyles.HexNumber);
					b = int.Parse(colorName.Substring(7,2), NumberStyles.HexNumber);
					return Color.FromArgb(a, r, g, b);

				}




			}
			Color tempColor = Color.White;
			// Reflection on Color finds static properties such as Red or Transparent by exact
			// name; a match is read at the end of the method.
			PropertyInfo namedColor  = tempColor.GetType().GetProperty(colorName);
			if(namedColor == null)
			{
				// A name that is not a Color property is looked up as a NamedColor in the three
				// documents; a miss is logged and gives White.
				string xpath = @"/settings/NamedColors/NamedColor[@name=""" + colorName + @"""]";
				XmlNode namedColourNode  =document.SelectSingleNode(xpath);
				if(namedColourNode == null)
				{
					if(baseSkinDocument != null)
					{
						namedColourNode = baseSkinDocument.SelectSingleNode(xpath);
					}
					if(namedColourNode == null && standardBaseSkinDocument != null)
					{
						namedColourNode = standardBaseSkinDocument.SelectSingleNode(xpath);
					}
					if(namedColourNode == null)
					{
						Logger.Error("Unable to find brush node: " + xpath);
						return Color.White;
					}
				}
				if(namedColourNode != null)
				{
					string colorData = namedColourNode.Attributes.GetNamedItem("color").InnerText;
					// The NamedColor's value is parsed as hex only when it starts with '#' and has
					// 7 or 9 characters.
					if(colorData.Length == 7 || colorData.Length == 9)
					{
						if(colorData[0]=='#')
						{
							if(colorData.Length == 7)
							{
								int r, g, b;
								r = int.Parse(colorData.Substring(1,2), NumberStyles.HexNumber);
								g = int.Parse(colorData.Substring(3,2), NumberStyles.HexNumber);
								b = int.Parse(colorData.Substring(5,2), NumberStyles.HexNumber);
								return Color.FromArgb(r, g, b);

							}
							else
							{
								int r, g, b, a;
								a = int.Parse(colorData.Substring(1,2), NumberStyles.HexNumber);
								r = int.Parse(colorData.Substring(3,2), NumberStyles.HexNumber);
								g = int.Parse(colorData.Substring(5,2), NumberStyles.HexNumber);
								b = int.Parse(colorData.Substring(7,2), NumberStyles.HexNumber);
								return Color.FromArgb(a, r, g, b);

							}




						}

					}
					// Any other value is tried as a Color property name, so a NamedColor can alias
					// a built-in colour such as "Navy". Unknown names fall to White below.
					namedColor  =tempColor.GetType().GetProperty(namedColourNode.Attributes.GetNamedItem("color").InnerText);
				}
				if(namedColor == null)
				{
					return Color.White;
				}
			}
			
			// The property is static, so GetValue needs no target object.
			return (Color)namedColor.GetValue(null, null);
		}


		// -----------------------
		// Draws rounded rectangle
		// -----------------------
		private void DrawRoundRect(Graphics g, Pen p, Brush brush, float X, float Y, float width, float height, float radius)
		{
			// Builds the outline clockwise from the top edge, with a quarter arc of diameter
			// 2*radius at each corner.
			GraphicsPath GP = new GraphicsPath();
			GP.AddLine(X + radius,Y,X+ width - (radius*2),Y);
			GP.AddArc(X + width - (radius*2),Y,radius*2,radius*2,270,90);
			GP.AddLine(X + width,Y+radius,X+width, Y + height - (radius*2));
			GP.AddArc(X + width - (radius*2), Y+height-(radius*2),radius*2,radius*2,0, 90);
			GP.AddLine(X + width - (radius*2),Y+height,X+radius,Y+height);
			GP.AddArc(X,Y+height-(radius*2),radius*2,radius*2,90,90);
			GP.AddLine(X,Y+height-(radius*2),X,Y+radius);
			GP.AddArc(X,Y,radius*2, radius*2,180,90);
			GP.CloseFigure();
			// The outline is stroked before the fill, so the fill is painted over the part of the
			// pen that lies inside the path.
			g.DrawPath(p, GP);
			if(brush != null)
			{
				g.FillPath(brush, GP);
			}
			GP.Dispose();
		}

		private string generateKeyName(string name, Hashtable parameters)
		{
			// Appends ":key=value" for each string parameter. For example, "Clock" with @time
			// "10:15" becomes "Clock:@time=10:15". Images, bools and callbacks are left out of the
			// key, so calls differing only in those share one cached image.
			string keyName = name;
			foreach(object key in parameters.Keys)
			{
				if(parameters[key] is string)
				{
					keyName += ":" + key + "=" + (string)parameters[key];
				}
			}
			return keyName;
		}

		public Image getNamedImage(string name)
		{
			// A new empty table per call; getNamedImageNonCached fills in the time and date
			// entries.
			Hashtable parameters = new Hashtable();
			return getNamedImage(name, parameters);
		}

		public Hashtable getNamedImageElementRects(string name)
		{
			// Maps each Element name under the composite to its loc and size rectangle. Only the
			// plugin's own document and the base skin are searched.
			Hashtable rectTable = new Hashtable();
			string xpath = @"/settings/CompositeImages/CompositeImage[@name=""" + name + @"""]" + @"/Element";
			XmlNodeList nodes  =document.SelectNodes(xpath);
			if(nodes.Count == 0)
			{
				if(baseSkinDocument != null)
				{
					nodes = baseSkinDocument.SelectNodes(xpath);
				}
				// When nothing is found, the error is logged and an empty table is returned.
				if(nodes.Count == 0)
				{
					Logger.Error("Unable to find named image elements rects: " + xpath);
				}
			}

			foreach(XmlNode node in nodes)
			{
				string elementName = node.Attributes.GetNamedItem("name").InnerText;
				string pos = node.Attributes.GetNamedItem("loc").InnerText;
				// loc and size use "x,y" with optional spaces. For example, " 10, 4" gives
				// Point(10,4).
				int x = int.Parse(pos.Substring(0, pos.IndexOf(",")).Trim());
				int y = int.Parse(pos.Substring(pos.IndexOf(",") + 1).Trim());
				Point loc = new Point(x, y);
				string size = node.Attributes.GetNamedItem("size").InnerText;
				x = int.Parse(size.Substring(0, size.IndexOf(",")).Trim());
				y = int.Parse(size.Substring(size.IndexOf(",") + 1).Trim());
				Size sizez = new Size(x, y);

				// Hashtable.Add throws ArgumentException if two Elements share a name.
				rectTable.Add(elementName, new Rectangle(loc, sizez));
			}
			return rectTable;
		}
		public Rectangle getNamedImageElementRect(string name, string element)
		{
			// Each part is looked up separately, so a missing element gives Rectangle(0,0,0,0).
			Point loc = getNamedImageElementPos(name, element);
			Size sizez = getNamedImageElementSize(name, element);
			return new Rectangle(loc, sizez);
		}
		public Point getNamedImageElementPos(string name, string element)
		{
			// Stays (0,0) when the element or its loc attribute is missing.
			Point loc = new Point(0,0);
			string xpath = @"/settings/CompositeImages/CompositeImage[@name=""" + name + @"""]" + @"/Element[@name=""" + element + @"""]";
			XmlNode node  =document.SelectSingleNode(xpath);
			if(node == null)
			{
				if(baseSkinDocument != null)
				{
					node = baseSkinDocument.SelectSingleNode(xpath);
				}
				if(node == null)
				{
					Logger.Error("Unable to find named image pos: " + xpath);
				}
			}

			if(node != null && node.Attributes.GetNamedItem("loc") != null)
			{
				string pos = node.Attributes.GetNamedItem("loc").InnerText;
				int x = int.Parse(pos.Substring(0, pos.IndexOf(",")).Trim());
				int y = int.Parse(pos.Substring(pos.IndexOf(",") + 1).Trim());
				loc = new Point(x, y);
			}
			return loc;
		}
		public Size getNamedImageElementSize(string name, string element)
		{
			// Stays (0,0) when the element or its size attribute is missing.
			Size size = new Size(0,0);
			string xpath = @"/settings/CompositeImages/CompositeImage[@name=""" + name + @"""]" + @"/Element[@name=""" + element + @"""]";
			XmlNode node  =document.SelectSingleNode(xpath);
			if(node == null)
			{
				if(baseSkinDocument != null)
				{
					node = baseSkinDocument.SelectSingleNode(xpath);
				}
				if(node == null)
				{
					Logger.Error("Unable to find named image size: " + xpath);
				}
			}

			if(node != null && node.Attributes.GetNamedItem("size") != null)
			{
				string sizeStr = node.Attributes.GetNamedItem("size").InnerText;
				int x = int.Parse(sizeStr.Substring(0, sizeStr.IndexOf(",")).Trim());
				int y = int.Parse(sizeStr.Substring(sizeStr.IndexOf(",") + 1).Trim());
				size = new Size(x, y);
			}


			return size;
		}
		public bool checkCompositeImageDefined(string name)
		{
			// Searches the same three documents as rendering but logs nothing, so callers can
			// probe for an optional composite.
			string xpath = @"/settings/CompositeImages/CompositeImage[@name=""" + name + @"""]";
			XmlNode node  =document.SelectSingleNode(xpath);
			if(node == null)
			{
				if(baseSkinDocument != null)
				{
					node = baseSkinDocument.SelectSingleNode(xpath);
				}
				if(node == null && standardBaseSkinDocument != null)
				{
					node = standardBaseSkinDocument.SelectSingleNode(xpath);
				}
				if(node == null)
				{
					return false;
				}
			}
			return true;
		}

		public Size getNamedImageSize(string name)
		{
			// The composite's size attribute gives the canvas size used when rendering it.
			string xpath = @"/settings/CompositeImages/CompositeImage[@name=""" + name + @"""]";
			XmlNode node  =document.SelectSingleNode(xpath);
			if(node == null)
			{
				if(baseSkinDocument != null)
				{
					node = baseSkinDocument.SelectSingleNode(xpath);
				}
				if(node == null && standardBaseSkinDocument != null)
				{
					node = standardBaseSkinDocument.SelectSingleNode(xpath);
				}
				if(node == null)
				{
					Logger.Error("Unable to find named image: " + xpath);
					// A missing composite is logged and reported as 100 by 100.
					return new Size(100, 100);
				}
			}

			string size = node.Attributes.GetNamedItem("size").InnerText;
			int width = int.Parse(size.Substring(0, size.IndexOf(",")).Trim());
			int height = int.Parse(size.Substring(size.IndexOf(",") + 1).Trim());

			return new Size(width, height);
		}

		public Image getNamedImageNonCached(string name, Hashtable parameters)
		{
			// Renders a fresh bitmap sized from the composite's size attribute and bypasses
			// imageCache.
			string xpath = @"/settings/CompositeImages/CompositeImage[@name=""" + name + @"""]";
			XmlNode node  =document.SelectSingleNode(xpath);
			if(node == null)
			{
				if(baseSkinDocument != null)
				{
					node = baseSkinDocument.SelectSingleNode(xpath);
				}
				if(node == null && standardBaseSkinDocument != null)
				{
					node = standardBaseSkinDocument.SelectSingleNode(xpath);
				}
				if(node == null)
				{
					Logger.Error("Unable to find named image: " + xpath);
					// A missing composite yields a 20 by 20 bitmap with a red cross, so the gap is
					// visible instead of failing.
					Bitmap image2 = new Bitmap(20, 20);
					Graphics graphicsCross = Graphics.FromImage(image2);
					graphicsCross.DrawLine(Pens.Red, 0, 0, 20, 20);
					graphicsCross.DrawLine(Pens.Red, 0, 20, 20, 0);
					graphicsCross.Dispose();
					return image2;
				}
			}

			string size = node.Attributes.GetNamedItem("size").InnerText;
			int width = int.Parse(size.Substring(0, size.IndexOf(",")).Trim());
			int height = int.Parse(size.Substring(size.IndexOf(",") + 1).Trim());

			Bitmap image = new Bitmap(width, height);


			// Passes true with Color.Transparent so the new canvas starts fully transparent.
			return getNamedImageNonCached(image, true, Color.Transparent, name, parameters);
		}
		
		private int getNamedIntValue(string text, Hashtable parameters)
		{
			// "@name" values come first from an int or text parameter, then from NamedValues. If
			// neither has it, int.Parse("@...") throws after the error is logged.
			if(text[0] == '@')
			{
				// For example, "@radius" with parameters["@radius"] = 6 or "6" returns 6. Without
				// an entry, NamedValue "radius" is read. Text without '@', such as "4", is parsed
				// directly.
				if(parameters.ContainsKey(text) && parameters[text] is int)
				{
					return (int)parameters[text];
				}
				if(parameters[text] is string)
				{
					return int.Parse((string)parameters[text]);
				}
				string xpath = @"/settings/NamedValues/NamedValue[@name=""" + text.Substring(1) + @"""]";
				XmlNode node  =document.SelectSingleNode(xpath);
				if(node == null)
				{
					if(baseSkinDocument != null)
					{
						node = baseSkinDocument.SelectSingleNode(xpath);
					}
					if(node == null && standardBaseSkinDocument != null)
					{
						node = standardBaseSkinDocument.SelectSingleNode(xpath);
					}
				}
				if(node == null)
				{
					Logger.Error("Unable to find named value: " + xpath);
				}
				else
				{
					return int.Parse(node.Attributes.GetNamedItem("value").InnerText);
				}
			}
			return int.Parse(text);
		}

		public Image getNamedImageNonCached(Image image, bool fillWithBackgroundColour, Color backgroundColour, string name, Hashtable parameters)
		{
			string xpath = @"/settings/CompositeImages/CompositeImage[@name=""" + name + @"""]";
			// Images are read from the folder of the loaded skin unless the node is found outside
			// the plugin's own document. Once the base skin is consulted, file paths resolve
			// against the active skin's plugin folder, even when the node comes from the standard
			// base skin.
			string imageDirectory = resourceDirectory;
			XmlNode node  =document.SelectSingleNode(xpath);
			if(node == null)
			{
				if(baseSkinDocument != null)
				{
					node = baseSkinDocument.SelectSingleNode(xpath);
					// Use the actual skin directory rather than standard
					imageDirectory = originalResourceDirectory;
				}
				if(node == null && standardBaseSkinDocument != null)
				{
					node = standardBaseSkinDocument.SelectSingleNode(xpath);
				}
				if(node == null)
				{
					Logger.Error("Unable to find named image: " + xpath);
					Bitmap image2 = new Bitmap(20, 20);
					Graphics graphicsCross = Graphics.FromImage(image2);
					graphicsCross.DrawLine(Pens.Red, 0, 0, 20, 20);
					graphicsCross.DrawLine(Pens.Red, 0, 20, 20, 0);
					graphicsCross.Dispose();
					return image2;
				}
			}


			// The clock placeholders are written into the caller's table, so nested composites
			// draw the same time. getNamedImage keeps images for the current minute only.
			if(!parameters.ContainsKey("@time"))
			{
				// Entries the caller already set are kept, so fixed values can be passed in place
				// of the clock.
				parameters["@time"] = DateTime.Now.ToShortTimeString();
			}
			if(!parameters.ContainsKey("@date"))
			{
				parameters["@date"] = DateTime.Now.ToShortDateString();
			}
			if(!parameters.ContainsKey("@datetime"))
			{
				parameters["@datetime"] = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
			}

			// Draws straight onto the caller's image; when fillWithBackgroundColour is false,
			// existing pixels stay beneath.
			Graphics graphicsImage = Graphics.FromImage(image);
			if(fillWithBackgroundColour)
			{
				graphicsImage.Clear(backgroundColour);
			}
			// With anti-aliasing on, only shape smoothing is set. With it off, text still gets
			// grid-fitted anti-aliasing.
			if(doAntiAlias)
			{
				graphicsImage.SmoothingMode = SmoothingMode.AntiAlias;
			}
			else
			{
				graphicsImage.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
			}

			Point pos;
			Size size;
			string text;
			Brush brush;
			string colour;
			string textStyle;
			StringFormat format;
			bool translate;

			// Children are drawn in document order, so later elements paint over earlier ones.
			for(int i=0; i < node.ChildNodes.Count; i++)
			{
				XmlNode child = node.ChildNodes[i];
				if(child.Attributes != null)
				{
					// A child is skipped only when visible is "false", or when it names a
					// parameter holding false or "false". A parameter that is absent leaves the
					// child drawn.
					if(child.Attributes.GetNamedItem("visible") != null)
					{
						string visible = child.Attributes.GetNamedItem("visible").InnerText;
						if(visible=="false")
						{
							continue;
						}
						else if(visible[0] == '@' && parameters.ContainsKey(visible))
						{
							if(parameters[visible] is bool)
							{
								if(!(bool)parameters[visible])
								{
									continue;
								}
							}
							else if(parameters[visible] is string && (string)parameters[visible] == "false")
							{
								continue;
							}
						}
					}
				}
				// Element names without a case, including text and comment nodes, draw nothing.
				switch(child.Name)
				{
					case "DrawRoundedRect":
					{
						string locText = child.Attributes.GetNamedItem("loc").InnerText;
						int x1 = int.Parse(locText.Substring(0, locText.IndexOf(",")).Trim());
						int y1 = int.Parse(locText.Substring(locText.IndexOf(",") + 1).Trim());
						pos = new Point(x1, y1);
						text = child.Attributes.GetNamedItem("size").InnerText;
						x1 = int.Parse(text.Substring(0, text.IndexOf(",")).Trim());
						y1 = int.Parse(text.Substring(text.IndexOf(",") + 1).Trim());
						size = new Size(x1, y1);
						// radius and borderWidth go through getNamedIntValue, so they accept '@'
						// names.
						int radius = this.getNamedIntValue(child.Attributes.GetNamedItem("radius").InnerText, parameters);
						int borderWidth = this.getNamedIntValue(child.Attributes.GetNamedItem("borderWidth").InnerText, parameters);
						brush = null;
						string borderColor = child.Attributes.GetNamedItem("borderColor").InnerText;
						// Gradient text follows mode:colour1-colour2. The second colour is taken
						// after the first '-' of the whole text, so "Vertical:Red-Blue" gives Red
						// and Blue.
						if(borderColor.IndexOf(":")!=-1)
						{
							LinearGradientMode lgm = LinearGradientMode.Horizontal;
							if(borderColor.StartsWith("Vertical"))
							{
								lgm = LinearGradientMode.Vertical;
							}
							else if(borderColor.StartsWith("ForwardDiagonal"))
							{
								lgm = LinearGradientMode.ForwardDiagonal;
							}
							else if(borderColor.StartsWith("BackwardDiagonal"))
							{
								lgm = LinearGradientMode.BackwardDiagonal;
							}
							string color1Text = borderColor.Substring(borderColor.IndexOf(":") + 1);
							Color color1 = this.getNamedColor(color1Text.Substring(0, color1Text.IndexOf("-")));
							Color color2 = this.getNamedColor(borderColor.Substring(borderColor.IndexOf("-") + 1));
							// The gradient box extends past the shape by borderWidth on every
							// side. For example, loc 10,10 with size 100,20 and border 2 gives
							// Rectangle(8,8,104,24).
							brush= new LinearGradientBrush(new Rectangle(pos.X - borderWidth, pos.Y - borderWidth, size.Width + (borderWidth*2), size.Height + (borderWidth*2)), color1, color2, lgm);
						}
						else
						{
							brush = new SolidBrush(getNamedColor(borderColor));
						}
						Brush fillBrush = null;
						borderColor = child.Attributes.GetNamedItem("fillColor").InnerText;
						if(borderColor.IndexOf(":")!=-1)
						{
							LinearGradientMode lgm = LinearGradientMode.Horizontal;
							if(borderColor.StartsWith("Vertical"))
							{
								lgm = LinearGradientMode.Vertical;
							}
							else if(borderColor.StartsWith("ForwardDiagonal"))
							{
								lgm = LinearGradientMode.ForwardDiagonal;
							}
							else if(borderColor.StartsWith("BackwardDiagonal"))
							{
								lgm = LinearGradientMode.BackwardDiagonal;
							}
							string color1Text = borderColor.Substring(borderColor.IndexOf(":") + 1);
							Color color1 = this.getNamedColor(color1Text.Substring(0, color1Text.IndexOf("-")));
							Color color2 = this.getNamedColor(borderColor.Substring(borderColor.IndexOf("-") + 1));
							fillBrush= new LinearGradientBrush(new Rectangle(pos.X - borderWidth, pos.Y - borderWidth, size.Width + (borderWidth*2), size.Height + (borderWidth*2)), color1, color2, lgm);
						}
						else
						{
							fillBrush = new SolidBrush(getNamedColor(borderColor));
						}
						// The pen, border brush and fill brush are all disposed once the shape is
						// drawn.
						Pen borderPen = new Pen(brush, borderWidth);
						DrawRoundRect(graphicsImage, borderPen, fillBrush, pos.X, pos.Y, size.Width, size.Height, radius);
						borderPen.Dispose();
						brush.Dispose();
						fillBrush.Dispose();


					}
						break;

					case "DrawLine":
					{
						// point1 and point2 are "x,y" pairs. The width is a plain integer, and the
						// colour goes through getNamedColor, so no gradient is possible.
						string pointText = child.Attributes.GetNamedItem("point1").InnerText;
						int x1 = int.Parse(pointText.Substring(0, pointText.IndexOf(",")).Trim());
						int y1 = int.Parse(pointText.Substring(pointText.IndexOf(",") + 1).Trim());
						Point point1 = new Point(x1, y1);
						pointText = child.Attributes.GetNamedItem("point2").InnerText;
						int x2 = int.Parse(pointText.Substring(0, pointText.IndexOf(",")).Trim());
						int y2 = int.Parse(pointText.Substring(pointText.IndexOf(",") + 1).Trim());
						Point point2 = new Point(x2, y2);
						string colour1 = child.Attributes.GetNamedItem("color").InnerText;
						int width = int.Parse(child.Attributes.GetNamedItem("width").InnerText);
						
						brush = new SolidBrush(getNamedColor(colour1));
						graphicsImage.DrawLine(new Pen(brush, width), x1, y1, x2, y2);
						break;
					}

					case "DrawEllipse":
					{
						string locText = child.Attributes.GetNamedItem("loc").InnerText;
						int x1 = int.Parse(locText.Substring(0, locText.IndexOf(",")).Trim());
						int y1 = int.Parse(locText.Substring(locText.IndexOf(",") + 1).Trim());
						pos = new Point(x1, y1);
						text = child.Attributes.GetNamedItem("size").InnerText;
						x1 = int.Parse(text.Substring(0, text.IndexOf(",")).Trim());
						y1 = int.Parse(text.Substring(text.IndexOf(",") + 1).Trim());
						size = new Size(x1, y1);

						string fillColour = child.Attributes.GetNamedItem("color").InnerText;
						brush = new SolidBrush(getNamedColor(fillColour));
						// A pie sweeping 0 to 360 degrees fills the whole ellipse.
						graphicsImage.FillPie(brush, pos.X, pos.Y, size.Width, size.Height, 0, 360);
						if(child.Attributes.GetNamedItem("borderColor") != null)
						{
							// The border is optional. A missing borderWidth gives a pen of width
							// 0.
							colour = child.Attributes.GetNamedItem("borderColor").InnerText;
							int borderWidth = 0;
							if(child.Attributes.GetNamedItem("borderWidth") != null)
							{
								borderWidth =int.Parse(child.Attributes.GetNamedItem("borderWidth").InnerText);
							}
							graphicsImage.DrawArc(new Pen(new SolidBrush(getNamedColor(colour)), borderWidth), pos.X, pos.Y, size.Width, size.Height, 0, 360);
						}
					}
						break;
					case "DrawPoly":
					{
						string pointListStr = child.Attributes.GetNamedItem("pointList").InnerText;
						// pointList is a flat "x,y,x,y" list. For example, "0,0,10,0,5,8" gives
						// three points, and an odd trailing value is dropped by the integer
						// division.
						string[] pointList = pointListStr.Split(',');
						Point[] points = new Point[pointList.Length/2];
						for(int i1=0; i1 < points.Length; i1++)
						{
							points[i1] = new Point(int.Parse(pointList[i1*2]), int.Parse(pointList[i1*2 + 1]));
						}

						// The fill is drawn before the border so the border stays on top. The
						// attributes are fillColor, border and borderWidth (default 1).
						if(child.Attributes.GetNamedItem("fillColor") != null)
						{
							string fillColour = child.Attributes.GetNamedItem("fillColor").InnerText;
							graphicsImage.FillPolygon(new SolidBrush(getNamedColor(fillColour)), points); 
						}
						if(child.Attributes.GetNamedItem("border") != null)
						{
							string borderColor = child.Attributes.GetNamedItem("border").InnerText;
							int borderWidth = 1;
							if(child.Attributes.GetNamedItem("borderWidth") != null)
							{
								borderWidth = int.Parse(child.Attributes.GetNamedItem("borderWidth").InnerText);
							}
							graphicsImage.DrawPolygon(new Pen(getNamedColor(borderColor), borderWidth), points);
						}


					}
						break;
					case "DrawText":
					{

						string locText = child.Attributes.GetNamedItem("loc").InnerText;
						int x1 = int.Parse(locText.Substring(0, locText.IndexOf(",")).Trim());
						int y1 = int.Parse(locText.Substring(locText.IndexOf(",") + 1).Trim());
						pos = new Point(x1, y1);
						text = child.Attributes.GetNamedItem("size").InnerText;
						x1 = int.Parse(text.Substring(0, text.IndexOf(",")).Trim());
						y1 = int.Parse(text.Substring(text.IndexOf(",") + 1).Trim());
						size = new Size(x1, y1);
						string alignment = child.Attributes.GetNamedItem("align").InnerText;
						text = child.Attributes.GetNamedItem("text").InnerText;
						
						// Horizontal alignment defaults to Near; "RIGHT" and "CENTER" are matched
						// case-insensitively.
						format = new StringFormat(StringFormat.GenericDefault);
						format.Alignment = StringAlignment.Near;
						if(alignment.ToUpper()=="RIGHT")
						{
							format.Alignment = StringAlignment.Far;
						}
						else if(alignment.ToUpper()=="CENTER")
						{
							format.Alignment = StringAlignment.Center;
						}
						format.LineAlignment = StringAlignment.Near;
						// When valign is given, any value other than TOP or BOTTOM centres the
						// text; without it the text is top-aligned.
						if(child.Attributes.GetNamedItem("valign")!=null)
						{
							string vertAlignment = child.Attributes.GetNamedItem("valign").InnerText;
							format.LineAlignment = StringAlignment.Center;
							if(vertAlignment.ToUpper()=="TOP")
							{
								format.LineAlignment = StringAlignment.Near;
							}
							else if(vertAlignment.ToUpper()=="BOTTOM")
							{
								format.LineAlignment = StringAlignment.Far;
							}
						}

						// "@name" text is replaced by the parameter's string when present,
						// otherwise drawn literally. @description is never translated; all other
						// text goes through getTranslation.
						translate = true;
						if(text[0] == '@')
						{
							if(text == "@description")
							{
								translate = false;
							}
							if(parameters.ContainsKey(text))
							{
								text = (string)parameters[text];
							}
						}
						textStyle = child.Attributes.GetNamedItem("textStyle").InnerText;
						// textStyle may name a parameter whose string is the actual style name.
						if(textStyle[0] == '@' && parameters.ContainsKey(textStyle))
						{
							textStyle = (string)parameters[textStyle];
						}

						if(translate)
						{
							text = getTranslation(text);
						}
						// Font and brush come from the per-style caches, so repeated text elements
						// share the same objects.
						graphicsImage.DrawString(text, getNamedFont(textStyle), getNamedFontBrush(textStyle), new RectangleF(pos.X, pos.Y, size.Width, size.Height), format);
					}
						break;

					case "DrawTextWithOutline":
					{
						string locText = child.Attributes.GetNamedItem("loc").InnerText;
						int x1 = int.Parse(locText.Substring(0, locText.IndexOf(",")).Trim());
						int y1 = int.Parse(locText.Substring(locText.IndexOf(",") + 1).Trim());
						pos = new Point(x1, y1);
						text = child.Attributes.GetNamedItem("size").InnerText;
						x1 = int.Parse(text.Substring(0, text.IndexOf(",")).Trim());
						y1 = int.Parse(text.Substring(text.IndexOf(",") + 1).Trim());
						size = new Size(x1, y1);
						string alignment = child.Attributes.GetNamedItem("align").InnerText;
						text = child.Attributes.GetNamedItem("text").InnerText;
						textStyle = child.Attributes.GetNamedItem("textStyle").InnerText;
						string fillColor = child.Attributes.GetNamedItem("fillColor").InnerText;
						string borderColor = child.Attributes.GetNamedItem("borderColor").InnerText;
						int outlineWidth = int.Parse(child.Attributes.GetNamedItem("outlineWidth").InnerText);
						Pen outlinePen = new Pen(this.getNamedColor(borderColor), outlineWidth);
						
						format = new StringFormat(StringFormat.GenericDefault);
						format.Alignment = StringAlignment.Near;
						if(alignment.ToUpper()=="RIGHT")
						{
							format.Alignment = StringAlignment.Far;
						}
						else if(alignment.ToUpper()=="CENTER")
						{
							format.Alignment = StringAlignment.Center;
						}
						// Unlike DrawText, LineAlignment is not set when valign is absent, so
						// StringFormat's own default applies.
						if(child.Attributes.GetNamedItem("valign")!=null)
						{
							string vertAlignment = child.Attributes.GetNamedItem("valign").InnerText;
							format.LineAlignment = StringAlignment.Center;
							if(vertAlignment.ToUpper()=="TOP")
							{
								format.LineAlignment = StringAlignment.Near;
							}
							else if(vertAlignment.ToUpper()=="BOTTOM")
							{
								format.LineAlignment = StringAlignment.Far;
							}
						}

						translate = true;
						if(text[0] == '@')
						{
							if(text == "@description")
							{
								translate = false;
							}
							if(parameters.ContainsKey(text))
							{
								text = (string)parameters[text];
							}
						}
						if(textStyle[0] == '@' && parameters.ContainsKey(textStyle))
						{
							textStyle = (string)parameters[textStyle];
						}

						if(translate)
						{
							text = getTranslation(text);
						}

						// Thin outlines are faked by drawing the text in the border colour at
						// eight offsets, then the fill on top. For example, outlineWidth 2 shifts
						// copies by 2 pixels along both axes and diagonals.
						if(outlineWidth <= 4)
						{
							Font namedFont = getNamedFont(textStyle);
							Brush outlineBrush = new SolidBrush(this.getNamedColor(borderColor));
							graphicsImage.DrawString(text, namedFont, outlineBrush, new RectangleF(pos.X - outlineWidth, pos.Y-outlineWidth, size.Width, size.Height), format);
							graphicsImage.DrawString(text, namedFont, outlineBrush, new RectangleF(pos.X, pos.Y-outlineWidth, size.Width, size.Height), format);
							graphicsImage.DrawString(text, namedFont, outlineBrush, new RectangleF(pos.X+outlineWidth, pos.Y-outlineWidth, size.Width, size.Height), format);
							graphicsImage.DrawString(text, namedFont, outlineBrush, new RectangleF(pos.X+outlineWidth, pos.Y, size.Width, size.Height), format);
							graphicsImage.DrawString(text, namedFont, outlineBrush, new RectangleF(pos.X+outlineWidth, pos.Y+outlineWidth, size.Width, size.Height), format);
							graphicsImage.DrawString(text, namedFont, outlineBrush, new RectangleF(pos.X, pos.Y+outlineWidth, size.Width, size.Height), format);
							graphicsImage.DrawString(text, namedFont, outlineBrush, new RectangleF(pos.X-outlineWidth, pos.Y+outlineWidth, size.Width, size.Height), format);
							graphicsImage.DrawString(text, namedFont, outlineBrush, new RectangleF(pos.X-outlineWidth, pos.Y, size.Width, size.Height), format);
							graphicsImage.DrawString(text, namedFont, new SolidBrush(this.getNamedColor(fillColor)), new RectangleF(pos.X, pos.Y, size.Width, size.Height), format);
						}
						else
						{
							// Wider outlines draw the glyphs as a path, so the fill and outline
							// pen follow the exact glyph shapes.
							Font namedFont = getNamedFont(textStyle);
							GraphicsPath gp = new GraphicsPath();
							// AddString takes the em size in pixels, not in the font's points.
							gp.AddString(text, namedFont.FontFamily, (int)namedFont.Style, namedFont.SizeInPoints * graphicsImage.DpiY / 72, new RectangleF(pos.X, pos.Y, size.Width, size.Height), format);						
							graphicsImage.FillPath(new SolidBrush(this.getNamedColor(fillColor)), gp);						
							graphicsImage.DrawPath(outlinePen, gp);						
							gp.Dispose();
						}
					}
						break;

					case "DrawCompositeImage":
					{
						string locText = child.Attributes.GetNamedItem("loc").InnerText;
						int x1 = int.Parse(locText.Substring(0, locText.IndexOf(",")).Trim());
						int y1 = int.Parse(locText.Substring(locText.IndexOf(",") + 1).Trim());
						pos = new Point(x1, y1);
						text = child.Attributes.GetNamedItem("size").InnerText;
						x1 = int.Parse(text.Substring(0, text.IndexOf(",")).Trim());
						y1 = int.Parse(text.Substring(text.IndexOf(",") + 1).Trim());
						size = new Size(x1, y1);
						string nameNested = child.Attributes.GetNamedItem("name").InnerText;
						if(child.Attributes.GetNamedItem("parameters") != null)
						{
							try
							{
								string param = child.Attributes.GetNamedItem("parameters").InnerText;
								// Pairs are peeled off from the end. For example, "@a=1, @b=x"
								// first sets @b to "x", trims ", " and then sets @a to "1". The
								// values go into the shared table, so later siblings and the
								// caller see them.
								while(param.IndexOf("@") != -1)
								{
									string paramChunk = param.Substring(param.LastIndexOf("@"));
									string paramName = paramChunk.Substring(0, paramChunk.IndexOf("="));
									string paramValue = paramChunk.Substring(paramChunk.IndexOf("=") + 1);
									param = param.Substring(0, param.LastIndexOf("@"));
									param = param.TrimEnd(' ', ',');
									parameters[paramName] = paramValue;
								}
							}
							catch(Exception e)
							{
								// For example, a chunk without '=' makes Substring throw, and the
								// pairs already read stay set.
								Logger.Warning("Unexpected garbage in <DrawCompositeImage> parameters attribute: " + e.ToString());
							}
						}
						// A nested composite of the same size at the origin is drawn straight into
						// this canvas without clearing. Anything else is rendered through
						// getNamedImage's cache and scaled into loc and size.
						if(getNamedImageSize(nameNested) == new Size(size.Width,size.Height) && pos.X == 0 && pos.Y == 0)
						{
							// Draw directly at origin to save copy operation.
							getNamedImageNonCached(image, false, Color.Transparent, nameNested, parameters);
						}
						else
						{
							Image nestedImage = this.getNamedImage(nameNested, parameters);
							if(nestedImage != null)
							{
								graphicsImage.DrawImage(nestedImage, pos.X, pos.Y, size.Width, size.Height);
							}
						}
					}
						break;

					case "DrawImage":
					{
						string locText = child.Attributes.GetNamedItem("loc").InnerText;
						int x1 = int.Parse(locText.Substring(0, locText.IndexOf(",")).Trim());
						int y1 = int.Parse(locText.Substring(locText.IndexOf(",") + 1).Trim());
						pos = new Point(x1, y1);
						text = child.Attributes.GetNamedItem("size").InnerText;
						x1 = int.Parse(text.Substring(0, text.IndexOf(",")).Trim());
						y1 = int.Parse(text.Substring(text.IndexOf(",") + 1).Trim());
						size = new Size(x1, y1);
						string imageFilename = child.Attributes.GetNamedItem("filename").InnerText;
						if(imageFilename[0] == '@')
						{
							Image imageTemp = null;
							// A "@name" filename is either a GetImageCallback, asked for an image
							// of the target size, or an Image stored directly in the table.
							if(parameters[imageFilename] is GetImageCallback)
							{

								imageTemp = ((GetImageCallback)parameters[imageFilename] ).GetImage(parameters, imageFilename, size.Width, size.Height);
								// A callback image smaller than the target first clears the target
								// area to transparent. SourceCopy is needed because SourceOver
								// blending with a transparent brush would leave the old pixels.
								if(imageTemp != null && (imageTemp.Width < size.Width || imageTemp.Height < size.Height))
								{
									graphicsImage.CompositingMode = CompositingMode.SourceCopy;
									graphicsImage.FillRectangle(Brushes.Transparent, new Rectangle(pos.X,pos.Y,size.Width,size.Height));
									graphicsImage.CompositingMode = CompositingMode.SourceOver;
								}
							}
							else
							{
								imageTemp = (Image)parameters[imageFilename];
							}
							// A null image draws nothing; continue moves on to the next child
							// element.
							if(imageTemp == null)
							{
								continue;
							}
							try
							{
								if(imageTemp != null)
								{
									graphicsImage.DrawImage(imageTemp, pos.X, pos.Y, size.Width, size.Height);
								}
							}
							catch(Exception e)
							{
								Logger.Error("Unexpected error in DrawImage: " + e.Message);
							}
							continue;
						}
						// The "FILE:" prefix keeps decoded files out of getNamedImage's per-minute
						// purge.
						string imageFilenameKey = "FILE:" + imageFilename;
						Image imageFile = null;
						if(imageCache.ContainsKey(imageFilenameKey))
						{
							imageFile = (Image)imageCache[imageFilenameKey];
						}
						else
						{
							string imagePath = imageDirectory + imageFilename;
							// After a fallback to the default skin, a name that climbs with ".."
							// is resolved from the active skin's plugin folder instead.
							if(usingDefaultDirectory && imageFilename.IndexOf("..")!=-1)
							{
								imagePath = originalResourceDirectory + imageFilename;
							}
							// As a last resort the name is tried relative to the active skin root.
							// If that also fails, FileStream throws and the exception leaves this
							// method.
							if(!File.Exists(imagePath))
							{
								string activeSkinSpecificDirectory = activeSkinDirectory + imageFilename;
								if(File.Exists(activeSkinSpecificDirectory))
								{
									imagePath = activeSkinSpecificDirectory;
								}
							}
							Logger.Verbose("Skinhelper loading image from file: " + imagePath);
							FileStream stream = new FileStream(imagePath, FileMode.Open, FileAccess.Read);
							MemoryStream imageStream = new MemoryStream();
							stream.CopyTo(imageStream);
							imageStream.Position = 0;
							imageFile = Image.FromStream(imageStream);
							// The file is closed right after reading, so it is not locked. GDI+
							// reads the copy in memory, which stays open as long as the image.
							stream.Close();

							// Decoded files are cached without a size, so DrawImage scales the
							// same object to each element's loc and size.
							if(imageFile != null)
							{
								imageCache[imageFilenameKey] = imageFile;
							}
						}
						if(imageFile != null)
						{
							graphicsImage.DrawImage(imageFile, pos.X, pos.Y, size.Width, size.Height);
						}

					}
						break;

					case "DrawRect":
					{
						string locText = child.Attributes.GetNamedItem("loc").InnerText;
						int x1 = int.Parse(locText.Substring(0, locText.IndexOf(",")).Trim());
						int y1 = int.Parse(locText.Substring(locText.IndexOf(",") + 1).Trim());
						pos = new Point(x1, y1);
						text = child.Attributes.GetNamedItem("size").InnerText;
						x1 = int.Parse(text.Substring(0, text.IndexOf(",")).Trim());
						y1 = int.Parse(text.Substring(text.IndexOf(",") + 1).Trim());
						size = new Size(x1, y1);
						// borderWidth is a plain integer here; '@' names are not accepted.
						int borderWidth = int.Parse(child.Attributes.GetNamedItem("borderWidth").InnerText);
						brush = null;
						colour = child.Attributes.GetNamedItem("fillColor").InnerText;
						if(colour.IndexOf(":")!=-1)
						{
							LinearGradientMode lgm = LinearGradientMode.Horizontal;
							if(colour.StartsWith("Vertical"))
							{
								lgm = LinearGradientMode.Vertical;
							}
							else if(colour.StartsWith("ForwardDiagonal"))
							{
								lgm = LinearGradientMode.ForwardDiagonal;
							}
							else if(colour.StartsWith("BackwardDiagonal"))
							{
								lgm = LinearGradientMode.BackwardDiagonal;
							}
							string color1Text = colour.Substring(colour.IndexOf(":") + 1);
							Color color1 = this.getNamedColor(color1Text.Substring(0, color1Text.IndexOf("-")));
							Color color2 = this.getNamedColor(colour.Substring(colour.IndexOf("-") + 1));
							// The fill gradient box is widened by borderWidth on every side, as in
							// DrawRoundedRect.
							brush= new LinearGradientBrush(new Rectangle(pos.X - borderWidth, pos.Y - borderWidth, size.Width + (borderWidth*2), size.Height + (borderWidth*2)), color1, color2, lgm);
						}
						else
						{
							brush = new SolidBrush(getNamedColor(colour));
						}

						graphicsImage.FillRectangle(brush, pos.X, pos.Y, size.Width, size.Height);
						// borderColor is read only when borderWidth is positive, so borderless
						// rectangles may omit it.
						if(borderWidth > 0)
						{
							brush = null;
							colour = child.Attributes.GetNamedItem("borderColor").InnerText;
							if(colour.IndexOf(":")!=-1)
							{
								LinearGradientMode lgm = LinearGradientMode.Horizontal;
								if(colour.StartsWith("Vertical"))
								{
									lgm = LinearGradientMode.Vertical;
								}
								else if(colour.StartsWith("ForwardDiagonal"))
								{
									lgm = LinearGradientMode.ForwardDiagonal;
								}
								else if(colour.StartsWith("BackwardDiagonal"))
								{
									lgm = LinearGradientMode.BackwardDiagonal;
								}
								string color1Text = colour.Substring(colour.IndexOf(":") + 1);
								Color color1 = this.getNamedColor(color1Text.Substring(0, color1Text.IndexOf("-")));
								Color color2 = this.getNamedColor(colour.Substring(colour.IndexOf("-") + 1));
								brush= new LinearGradientBrush(new Rectangle(pos.X - borderWidth, pos.Y - borderWidth, size.Width + (borderWidth*2), size.Height + (borderWidth*2)), color1, color2, lgm);
							}
							else
							{
								brush = new SolidBrush(getNamedColor(colour));
							}
							graphicsImage.DrawRectangle(new Pen(brush, borderWidth), pos.X, pos.Y, size.Width, size.Height);
						}
					}
						break;
				} // End of switch
			} // End of for loop
			graphicsImage.Dispose();
			return image;
		}

		public Image getNamedImage(string name, Hashtable parameters)
		{
			// Composites are kept for the current minute only, so their clock text is redrawn
			// and past minutes' images are let go. File images stay until ClearCache.
			string minute = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
			// Compared as text, so the first call in a new minute removes every non-"FILE:" entry.
			if(minute != imageCacheMinute)
			{
				imageCacheMinute = minute;
				// The keys are copied first because removing entries while enumerating Keys would
				// throw.
				foreach(string key in new ArrayList(imageCache.Keys))
				{
					if(!key.StartsWith("FILE:"))
					{
						imageCache.Remove(key);
					}
				}
			}
			// The key holds only string parameters, so callers passing different images under the
			// same strings get the first cached render.
			string nameKey = this.generateKeyName(name, parameters);
			if(imageCache.Contains(nameKey))
			{
				// The cached Image object itself is returned, so disposing or drawing on it
				// changes what later calls get.
				return (Image)imageCache[nameKey];
			}

			Image image = getNamedImageNonCached(name, parameters);
			// Stored under the key built before rendering, which does not include the time and
			// date entries that rendering adds to the table.
			imageCache[nameKey] = image;
			return image;
		}


		public interface GetImageCallback
		{
			/// <summary>
			/// Called by DrawImage with the caller's table, the '@' file name key and the target
			/// width and height. A null return skips drawing.
			/// </summary>
			Image GetImage(Hashtable parameters, string name, int width, int height);
		}
	}
}

/*
 * Maps keyboard events to command names taken from an XML key-mapping file. The constructor looks
 * for the file first in the KeyMappings folder of the install directory, obtained through
 * PluginHelperFactory, and then at the path as given. It fills a table from uppercase key text to
 * command name. KeyMapping then turns a KeyEventArgs into the same key text and looks it up.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;
using System.Collections;

namespace CALRILOR.Public
{
	public class KeyCommandHelper
	{
		private XmlDocument config;
		private Hashtable commandMappings = new Hashtable();

		/// <summary>
		/// PluginHelperFactory must already hold a helper. The install directory is joined without
		/// adding a separator, so it must end with one. If neither file exists, the error is logged
		/// and the table stays empty, so every lookup returns null.
		/// </summary>
		public KeyCommandHelper(string keyCommandXmlFilename)
		{
            // Try to locate the Key mappings file to use, starting with the KeyMappings folder of the install directory ...
            string installDir = PluginHelperFactory.getPluginHelper().GetInstallDirectory();
            if (File.Exists(installDir + @"KeyMappings\" + keyCommandXmlFilename))
            {
                config = new XmlDocument();
                config.Load(installDir + @"KeyMappings\" + keyCommandXmlFilename);
                Logger.Verbose("Loading key mapping: "+installDir + @"KeyMappings\" + keyCommandXmlFilename);
            }
            else if (File.Exists(keyCommandXmlFilename))
            {
                config = new XmlDocument();
                config.Load(keyCommandXmlFilename);
                Logger.Verbose("Loading key mapping: " + keyCommandXmlFilename);
            }
            // We didn't find it :-(
            if (config == null)
            {
                Logger.Error("Unable to locate specified key command file: "+keyCommandXmlFilename);
                return;
            }

			//get all the keyCommandMapping nodes from the xml file
            XmlNodeList keyNodeList = config.SelectNodes("/mappings/*");

            string key, command;
			foreach (XmlNode keyNode in keyNodeList)
			{
	            // Only children of /mappings that have both name and key attributes are used, and
	            // a later duplicate key overwrites an earlier one.
	            if (keyNode.Attributes.GetNamedItem("name") != null && keyNode.Attributes.GetNamedItem("key") != null)
			    {
				    key = keyNode.Attributes.GetNamedItem("key").InnerText;
				    command = keyNode.Attributes.GetNamedItem("name").InnerText;
				    
                    commandMappings[key.ToUpper()] = command;
                    Logger.Verbose("Adding: " + key + "  \t" + command);
                    // Keys.Enter and Keys.Return share one enum value, so an ENTER mapping is also
                    // stored under RETURN to match either printed name.
                    if (key.ToUpper() == "ENTER")
                    {
                        commandMappings["RETURN"] = command;
                        Logger.Verbose("Adding: Return  \t" + command);
                    }
			    }
			}
		}

		/// <summary>
		/// Ctrl+S gives "^" and then KeyData text "S, Control"; cutting at the comma leaves "^S".
		/// Shift is dropped the same way, so Shift+A looks up "A". Returns null when no mapping
		/// exists.
		/// </summary>
		public string KeyMapping(KeyEventArgs e) 
		{
			string keyDataString = "";
			
			// Get the modifiers on their own
            if (e.Control)
            {
                keyDataString += "^";
            }

            if (e.Alt)
            {
                keyDataString += "%";
            }

            // Add the full key data as the key
            keyDataString += e.KeyData.ToString();

            // We don't support Shift: drop the "," part added when a modifier is pressed
            if (keyDataString.IndexOf(",") != -1)
            {
                keyDataString = keyDataString.Substring(0, keyDataString.IndexOf(","));
            }

            keyDataString = keyDataString.ToUpper();

            string keyDataWithModifiersCmd = null;
			if (commandMappings.ContainsKey(keyDataString))
            {
				keyDataWithModifiersCmd = (string)commandMappings[keyDataString];
			}
            else
            {
                    Logger.Verbose("No key mapping found for: " + keyDataString);
			}
            return keyDataWithModifiersCmd;
		}
	}
}

/*
 * Reads skin settings from a skin.xml file in a per-task folder under the skin directory. Parsed
 * documents and resolved values are cached in hashtables for the life of the instance, so each
 * file is loaded once and each task and XPath pair is resolved once.
 */
using System.Xml;
using System.Collections;
using System.Windows.Forms;

namespace CALRILOR.Backend.Common
{
	public class SkinConfiguration
	{
		private string skinDirectory;
		private string standardSkinDirectory;
		private Hashtable settingValueCache;
        private Hashtable settingValueListCache;
		private Hashtable documentCache;

		public SkinConfiguration(string skinDirectory, string standardSkinDirectory)
		{
			this.skinDirectory = skinDirectory;
			this.standardSkinDirectory = standardSkinDirectory;
			settingValueCache = new Hashtable();
            settingValueListCache = new Hashtable();
            documentCache = new Hashtable();
		}

		public string getSkinDirectory()
		{
			return skinDirectory;
		}

		public string getStandardSkinDirectory()
		{
			return standardSkinDirectory;
		}

		/// <summary>
		/// The cache key joins task and XPath with '|', so task "menu" and key "/skin/font" give
		/// "menu|/skin/font". A missing file makes Load throw before the document cache is touched.
		/// An XPath that matches no node makes the InnerText access throw, and nothing is cached
		/// for that key.
		/// </summary>
		public string getValue(string task, string key)
		{
			string keyName = task + '|' + key;
			if (settingValueCache.ContainsKey(keyName))
			{
				return (string)settingValueCache[keyName];
			}
			else
			{
				XmlDocument config = null;
				string filename = skinDirectory + '\\' + task + '\\' + "skin.xml";
                if (documentCache.ContainsKey(filename))
                {
                    config = (XmlDocument)documentCache[filename];
                }
                else
                {
                    config = new XmlDocument();
                    config.Load(filename);
                    documentCache[filename] = config;
                }
				XmlNode keyValueText = config.SelectSingleNode(key);
				settingValueCache[keyName] = keyValueText.InnerText;
				return (string)settingValueCache[keyName];
			}
		}
	}
}

using System.Configuration;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace InstantElevatorMusic
{
    /// <summary>
    /// Keeps every setting in one file beside the executable, so the program and its settings
    /// travel together on a removable drive.
    /// </summary>
    public class PortableSettingsProvider : SettingsProvider
    {
        private const string SETTINGSFILE = "InstantElevatorMusic.settings";

        /// <summary>
        /// Set once the settings have been moved to this provider. MainLoop then stops when the
        /// program's folder disappears.
        /// </summary>
        public static bool IsPortable { get; set; }

        public PortableSettingsProvider()
        {
            // SettingsProviderCollection.Add refuses a provider without a name.
            Initialize("PortableSettingsProvider", null);
        }

        public override string ApplicationName
        {
            get { return Application.ProductName; }
            set { }
        }

        private static string SettingsPath
        {
            get { return Path.Combine(Util.GetAppPath(), SETTINGSFILE); }
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            XmlDocument doc = LoadFile();
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty property in collection)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(property);
                XmlNode node = FindSetting(doc, property.Name);
                // A setting not in the file keeps its default value.
                if (node != null)
                    value.SerializedValue = node.InnerText;
                value.IsDirty = false;
                values.Add(value);
            }
            return values;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            XmlDocument doc = LoadFile();
            foreach (SettingsPropertyValue value in collection)
            {
                // Only changed settings are written; the others keep what the file holds.
                if (!value.IsDirty)
                    continue;
                XmlNode node = FindSetting(doc, value.Name);
                if (node != null)
                    doc.DocumentElement.RemoveChild(node);
                // A null value, such as an ignore list never set, is left out and reads as null.
                if (value.SerializedValue != null)
                {
                    XmlElement setting = doc.CreateElement("setting");
                    setting.SetAttribute("name", value.Name);
                    setting.InnerText = value.SerializedValue.ToString();
                    doc.DocumentElement.AppendChild(setting);
                }
            }
            doc.Save(SettingsPath);
        }

        private static XmlDocument LoadFile()
        {
            XmlDocument doc = new XmlDocument();
            if (File.Exists(SettingsPath))
                doc.Load(SettingsPath);
            else
                doc.AppendChild(doc.CreateElement("settings"));
            return doc;
        }

        private static XmlNode FindSetting(XmlDocument doc, string name)
        {
            return doc.DocumentElement.SelectSingleNode("setting[@name='" + name + "']");
        }
    }
}

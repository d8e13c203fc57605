using System.Globalization;
using System.Xml;
using Galmezo.Common;

namespace Galmezo.BusinessLogic
{
    /// <summary>
    /// The settings kept between runs in StaticMethods.ConfigXmlFilePath, read when constructed and
    /// written by SaveSettings. Element and attribute names come from GalmezoConstants.
    /// </summary>
    internal class GalmezoSettings
    {
        private XmlDocument mConfigXml = new XmlDocument();

        internal GalmezoSettings()
        {
            mConfigXml.Load(StaticMethods.ConfigXmlFilePath);
        }

        /// <summary>
        /// Gets or sets the folder that reports are saved under. An empty setting means the app
        /// temp folder.
        /// </summary>
        internal string GalmezoReportRoot
        {
            get
            {
                string path = GetElement(GalmezoConstants.GalmezoReportSavePathXmlNode).InnerText;
                return string.IsNullOrEmpty(path) ? StaticMethods.AppTempDirectory : path;
            }
            set
            {
                GetElement(GalmezoConstants.GalmezoReportSavePathXmlNode).InnerText = value;
            }
        }

        internal short CdfTraceLogLevel
        {
            get
            {
                short level;
                short.TryParse(GetElement(GalmezoConstants.CdfTraceSettingsXmlNode).GetAttribute(GalmezoConstants.LogLevelXmlAttribute), NumberStyles.Integer, CultureInfo.InvariantCulture, out level);
                return level;
            }
            set
            {
                GetElement(GalmezoConstants.CdfTraceSettingsXmlNode).SetAttribute(GalmezoConstants.LogLevelXmlAttribute, value.ToString(CultureInfo.InvariantCulture));
            }
        }

        internal string ConfigVersion
        {
            get
            {
                return mConfigXml.DocumentElement.GetAttribute(GalmezoConstants.GalmezoConfigVersionXmlAttribute);
            }
            set
            {
                mConfigXml.DocumentElement.SetAttribute(GalmezoConstants.GalmezoConfigVersionXmlAttribute, value);
            }
        }

        internal bool NoShowUploadWarning
        {
            get
            {
                bool noShow;
                bool.TryParse(GetElement(GalmezoConstants.DoNotShowUploadWarningXmlNode).InnerText, out noShow);
                return noShow;
            }
            set
            {
                GetElement(GalmezoConstants.DoNotShowUploadWarningXmlNode).InnerText = value.ToString().ToLowerInvariant();
            }
        }

        /// <summary>
        /// Writes the settings to the settings file.
        /// </summary>
        internal void SaveSettings()
        {
            mConfigXml.Save(StaticMethods.ConfigXmlFilePath);
        }

        /// <summary>
        /// Saves the given document over the settings file, and reads the settings from it from now
        /// on.
        /// </summary>
        internal void SaveSettings(XmlDocument configXml)
        {
            mConfigXml = configXml;
            SaveSettings();
        }

        /// <summary>
        /// The named element under the root, added when the file lacks it.
        /// </summary>
        private XmlElement GetElement(string name)
        {
            return mConfigXml.DocumentElement[name] ?? (XmlElement)mConfigXml.DocumentElement.AppendChild(mConfigXml.CreateElement(name));
        }
    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Xml;

namespace Valrator.Utils.AutoUpdate
{
    /// <summary>
    /// Reads an update file such as
    /// &lt;Updates&gt;&lt;Application Name="App" Version="1.2.0.0" Url="http://host/Setup.exe"/&gt;&lt;/Updates&gt;
    /// and installs the newest version of one application; failures are logged, never thrown.
    /// </summary>
    public class Updater
    {
        private Version _version;
        private string _installerUrl;

        public Updater(string url, string appName)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                using (WebClient client = new WebClient())
                {
                    document.LoadXml(client.DownloadString(url));
                }
                foreach (XmlElement application in document.SelectNodes("/Updates/Application"))
                {
                    if (application.GetAttribute("Name") == appName)
                    {
                        _installerUrl = application.GetAttribute("Url");
                        _version = new Version(application.GetAttribute("Version"));
                    }
                }
            }
            catch (Exception e)
            {
                Log.WriteException("Update information from " + url, e);
            }
        }

        /// <summary>
        /// The newest version of the application, or null when the update file can't be read or
        /// doesn't name it.
        /// </summary>
        public Version Version
        {
            get { return _version; }
        }

        /// <summary>
        /// Downloads the installer into the temp folder and starts it.
        /// </summary>
        public void DownloadAndInstall()
        {
            try
            {
                string sOut = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(_installerUrl).LocalPath));
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(_installerUrl, sOut);
                }
                Process.Start(sOut);
            }
            catch (Exception e)
            {
                Log.WriteException("Installer from " + _installerUrl, e);
            }
        }
    }
}

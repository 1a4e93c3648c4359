/*
 * Stand-in for the Autoupdater.NET package, which is not served here: a small update check. It
 * reads an appcast such as <item><version>1.2.0.0</version><url>https://...</url></item>, and where
 * that version is newer than the running program's it asks the user whether to download it and
 * opens the url.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;

namespace AutoUpdaterDotNET
{
    public static class AutoUpdater
    {
        /// <summary>
        /// Runs the check in the background; any failure, such as an unreachable address, is
        /// ignored.
        /// </summary>
        public static void Start(string appCastUrl)
        {
            Task.Run(() =>
            {
                try
                {
                    string xml;
                    using (WebClient client = new WebClient())
                    {
                        xml = client.DownloadString(appCastUrl);
                    }
                    XElement item = XDocument.Parse(xml).Descendants("item").First();
                    Version latest = new Version((string)item.Element("version"));
                    string url = (string)item.Element("url");
                    if (latest > Assembly.GetEntryAssembly().GetName().Version
                        && MessageBox.Show("Version " + latest + " is available. Do you want to download it now?", "Update available",
                                           MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        Process.Start(url);
                    }
                }
                catch { }
            });
        }
    }
}

// Stand-in for JarrettVance.Updater.UIUpdateForm (outside updater library, no served package): downloads the manifest's files.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;

namespace JarrettVance.Updater
{
    public class UIUpdateForm
    {
        public Label lblTitle;
        public Label lblInfo;
        public Label lblStatus;
        public ProgressBar progressBar1;
        public string Manifest;
        public string NewCompileDate;
        private Dispatcher dispatcher;

        public UIUpdateForm(Dispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
        }

        /// <summary>
        /// Downloads each &lt;file name="" url=""/&gt; of the manifest into the manifest's folder, then tells the main window.
        /// </summary>
        public void OnFormLoadCall()
        {
            XDocument doc = XDocument.Load(Manifest);
            string folder = Path.GetDirectoryName(Manifest);
            XElement[] files = doc.Descendants("file").ToArray();
            lblTitle.Content = "Uppdaterar till version " + (string)doc.Root.Element("version") + " (" + NewCompileDate + ")";
            new Thread(() =>
            {
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        for (int i = 0; i < files.Length; i++)
                        {
                            string name = (string)files[i].Attribute("name");
                            Show("Hämtar " + name, i * 100.0 / files.Length);
                            client.DownloadFile((string)files[i].Attribute("url"), Path.Combine(folder, name));
                        }
                    }
                    Show("Uppdatering klar", 100);
                    dispatcher.BeginInvoke(new Action(() => DraleVel.UnInstallWindow.getInstance().UpdatesFinished()));
                }
                catch (Exception ex)
                {
                    Show("Uppdateringen misslyckades: " + ex.Message, 0);
                }
            }).Start();
        }

        private void Show(string status, double value)
        {
            dispatcher.BeginInvoke(new Action(() =>
            {
                lblInfo.Content = status;
                lblStatus.Content = status;
                progressBar1.Value = value;
            }));
        }
    }
}

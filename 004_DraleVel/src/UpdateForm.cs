using System.Windows.Controls;
using System.Xml.Linq;

namespace CheckForUpdate
{
    /// <summary>
    /// Fills the update question of the main window: the texts are written to the labels it is given.
    /// </summary>
    public class UpdateForm
    {
        public Label label2;
        public Label lblInfo;
        public string MoreInfoLink;
        public XDocument doc;
        private string updateAvailable = "En ny version av {0} finns tillgänglig. Vill ni uppdatera nu?";
        private string info = "Version {0} från {1}";

        public string UpdateAvailable
        {
            get { return updateAvailable; }
            set { updateAvailable = value; label2.Content = value; }
        }

        public string Info
        {
            get { return info; }
            set { info = value; lblInfo.Content = value; }
        }
    }
}

using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace DraleVel
{
    /// <summary>
    /// After the move within this computer: installs the add-on onto another CAD program found here
    /// and records it in the .in file that repair and uninstall read.
    /// </summary>
    public class MainWindow : Window
    {
        private ListBox lstProducts = new ListBox { Height = 160, Margin = new Thickness(12) };
        private ProgressBar progressBar1 = new ProgressBar { Height = 18, Margin = new Thickness(12, 0, 12, 0) };
        private Label lblStatus = new Label { Margin = new Thickness(12, 0, 12, 0) };
        private Button btnInstall = new Button { Content = "Installera", Width = 100, Margin = new Thickness(6) };
        private ArrayList products;

        public MainWindow()
        {
            Title = Vars.brandcaption + " - flytt till annan CAD plattform";
            Width = 480;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Button btnClose = new Button { Content = "Avsluta", Width = 100, Margin = new Thickness(6) };
            btnClose.Click += (s, e) => Close();
            btnInstall.Click += btnInstall_Click;
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(btnInstall);
            buttons.Children.Add(btnClose);
            StackPanel panel = new StackPanel();
            panel.Children.Add(new Label { Content = "Välj CAD program att installera " + Vars.brandcaption + " i:", Margin = new Thickness(12, 12, 12, 0) });
            panel.Children.Add(lstProducts);
            panel.Children.Add(progressBar1);
            panel.Children.Add(lblStatus);
            panel.Children.Add(buttons);
            Content = panel;

            Vars.IsRepairMode = InstallMode.Install;
            Vars.acadList = new ArrayList();
            new Regfun().DoReg();
            products = Vars.acadList;
            foreach (string[] product in products)
                lstProducts.Items.Add(product[0]);
            if (string.IsNullOrEmpty(Vars.IxdeRopath))
            {
                btnInstall.IsEnabled = false;
                lblStatus.Content = "Installationsmappen saknas. Installera " + Vars.brandcaption + " på nytt.";
            }
        }

        private void btnInstall_Click(object sender, RoutedEventArgs e)
        {
            if (lstProducts.SelectedIndex < 0) return;
            string[] product = (string[])products[lstProducts.SelectedIndex];
            Vars.acadList = new ArrayList { product };
            RepairCopyfile rc = product[0].ToLower().Contains("lt") ? new RepairCopyfileLT() : new RepairCopyfile();
            btnInstall.IsEnabled = false;
            new Thread(() =>
            {
                bool ok = rc.copy(progressBar1, lblStatus, Dispatcher);
                if (ok)
                    File.WriteAllText(Path.Combine(Vars.IxdeRopath, Vars.brandfilename + ".in"), product[1] + "$" + product[0] + "$" + product[2] + Environment.NewLine);
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    lblStatus.Content = ok ? Vars.brandcaption + " är installerad för " + product[0] + "." : "Installationen misslyckades.";
                }));
            }).Start();
        }
    }
}

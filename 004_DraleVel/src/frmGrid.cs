/*
 * Lets a maintainer edit three sources in one grid: values under a current-user registry key, the
 * key/value attributes of the config file's add elements, and the string properties of the .sys
 * object. frmGridLoad fills the rows and keeps each loaded value in the row's Tag. Save compares
 * each cell with its Tag and writes only changed rows back to their source: registry values at
 * once, and each file once at the end.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using brandui;
using Microsoft.Win32;

namespace DraleVel
{
    /// <summary>
    /// Maintenance editor: the settings key's values, the config file's keys and the .sys fields.
    /// Spara writes what was changed (OK), Reparera gives Retry, Tillbaka gives Ignore, Avbryt gives Cancel.
    /// </summary>
    public class frmGrid : Form
    {
        /// <summary>
        /// All three must be set before frmGridLoad.
        /// </summary>
        public string regKey;
        public string configfile;
        public string sysfile;
        /// <summary>
        /// Rows cannot be added or deleted, so every row Save sees came from frmGridLoad and names
        /// an existing entry.
        /// </summary>
        private DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
        private XmlDocument config = new XmlDocument();
        private IxdeRoRegistry sys;

        public frmGrid()
        {
            Text = Vars.brandcaption + " - underhåll";
            StartPosition = FormStartPosition.CenterScreen;
            Width = 760;
            Height = 560;
            grid.Columns.Add("Source", "Källa");
            grid.Columns.Add("Name", "Namn");
            grid.Columns.Add("Value", "Värde");
            // Source and name stay read-only because Save uses them to find where each value is
            // written.
            grid.Columns[0].ReadOnly = true;
            grid.Columns[1].ReadOnly = true;
            grid.Columns[2].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            Button btnSave = new Button { Text = "Spara" };
            btnSave.Click += (s, e) => { Save(); DialogResult = DialogResult.OK; };
            // The panel flows right to left, so Avbryt shows rightmost and Spara leftmost.
            buttons.Controls.Add(new Button { Text = "Avbryt", DialogResult = DialogResult.Cancel });
            buttons.Controls.Add(new Button { Text = "Tillbaka", DialogResult = DialogResult.Ignore });
            buttons.Controls.Add(new Button { Text = "Reparera", DialogResult = DialogResult.Retry });
            buttons.Controls.Add(btnSave);
            Controls.Add(grid);
            Controls.Add(buttons);
        }

        public void frmGridLoad()
        {
            grid.Rows.Clear();
            // CreateSubKey opens the key, creating it empty when it is missing.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(regKey))
            {
                foreach (string name in key.GetValueNames())
                    AddRow("Register", name, Convert.ToString(key.GetValue(name)));
            }
            config.Load(configfile);
            // Every add element in the document is listed, wherever it sits.
            foreach (XmlElement add in config.GetElementsByTagName("add"))
                AddRow("Config", add.GetAttribute("key"), add.GetAttribute("value"));
            sys = GblVal.DeserialiseObject<IxdeRoRegistry>(sysfile);
            if (sys != null)
                foreach (PropertyInfo p in typeof(IxdeRoRegistry).GetProperties().Where(p => p.PropertyType == typeof(string)))
                    AddRow("Sys", p.Name, (string)p.GetValue(sys, null));
        }

        private void AddRow(string source, string name, string value)
        {
            int i = grid.Rows.Add(source, name, value);
            // The loaded value, with null stored as empty, so an untouched cell that reads back as
            // empty counts as unchanged.
            grid.Rows[i].Tag = value ?? string.Empty;
        }

        private void Save()
        {
            bool configChanged = false, sysChanged = false;
            foreach (DataGridViewRow row in grid.Rows)
            {
                string name = (string)row.Cells[1].Value;
                string value = Convert.ToString(row.Cells[2].Value);
                if (value == (string)row.Tag) continue;
                if ((string)row.Cells[0].Value == "Register")
                    RFunct.WriteValue(Registry.CurrentUser, regKey, name, value);
                else if ((string)row.Cells[0].Value == "Config")
                {
                    // The element is found again by its key in the loaded document; the file
                    // itself is saved once after the loop.
                    config.GetElementsByTagName("add").Cast<XmlElement>().First(a => a.GetAttribute("key") == name).SetAttribute("value", value);
                    configChanged = true;
                }
                else
                {
                    typeof(IxdeRoRegistry).GetProperty(name).SetValue(sys, value, null);
                    sysChanged = true;
                }
            }
            if (configChanged) config.Save(configfile);
            if (sysChanged) GblVal.SerialiseObject<IxdeRoRegistry>(sys, sysfile);
        }
    }
}

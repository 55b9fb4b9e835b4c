/*
 * Tests parts of the DraleVel installer one at a time: the scan of CAD products under a private
 * registry root, the encoded serial file, the update check against a manifest, the .sys licence
 * file reader, writing out the embedded brandui.dll, and the maintenance grid editor. Static
 * fields on Vars are set before the calls they affect and stay set for later tests. Registry keys
 * created here are deleted in finally blocks, and files go into TestDir folders.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using DraleVel;
using Microsoft.Win32;
using brandui;
using Xunit;

public class DraleVelTests
{
    /// <summary>
    /// All product keys are made beneath this root, so one DeleteSubKeyTree in finally removes
    /// them.
    /// </summary>
    const string Root = @"SOFTWARE\DraleVelTest";

    /// <summary>
    /// A null name writes no value and a null location writes no Location. For example, the ZWCAD
    /// version key gets only a Location, and its en-US child gets nothing.
    /// </summary>
    static void Product(string key, string name, string value, string location = null)
    {
        using (RegistryKey k = Registry.LocalMachine.CreateSubKey(key))
        {
            if (name != null) k.SetValue(name, value);
            if (location != null) k.SetValue("Location", location);
        }
    }

    [Fact]
    public void DoAutoCADListsInstalledCADProductsAndSkipsAbsentOnes()
    {
        try
        {
            // The Location ends in a space and the expected folder does not, so the path is
            // expected to be trimmed; the comparison ignores case.
            Product(Root + @"\Autodesk\AutoCAD LT\R20\ACADLT-E001:409", "ProductName", "AutoCAD LT 2015", @"C:\Program Files\Autodesk\AutoCAD LT 2015 ");
            // This release has no Location and is expected to be left out, which is why five scans
            // give three entries.
            Product(Root + @"\Autodesk\AutoCAD LT\R21\ACADLT-F001:409", "ProductName", "AutoCAD LT 2016");
            // progeCAD keeps its folder in CurDir under a Professional subkey. The expected name
            // ends with the folder's last part, and the expected key path is that subkey.
            Product(Root + @"\ProgeSoft\progeCAD\R13\Professional", "CurDir", @"C:\Program Files\progeCAD 2013 Professional");
            Product(Root + @"\ZWSOFT\ZWCAD\2020", null, null, @"C:\Program Files\ZWCAD 2020");
            Product(Root + @"\ZWSOFT\ZWCAD\2020\en-US", null, null);
            Vars.InstallMode = InstallMode.Install;
            // acadList is reset so entries from earlier calls don't count toward the three
            // expected.
            Vars.acadList = new ArrayList();
            Regfun regfun = new Regfun();

            regfun.doAutoCAD(Root + @"\Autodesk\AutoCAD LT\R20");
            regfun.doAutoCAD(Root + @"\Autodesk\AutoCAD LT\R21");
            regfun.doAutoCAD(Root + @"\ProgeSoft\progeCAD\R13");
            regfun.doAutoCAD(Root + @"\ZWSOFT\ZWCAD\2020");
            // R24 was never created; scanning it is expected to add nothing and not throw.
            regfun.doAutoCAD(Root + @"\Autodesk\AutoCAD\R24");

            string[][] list = Vars.acadList.Cast<string[]>().ToArray();
            Assert.Equal(3, list.Length);
            // Only the first three items of an entry are checked: name, folder and registry key.
            Assert.Equal(new[] { "AutoCAD LT 2015", @"C:\Program Files\Autodesk\AutoCAD LT 2015", Root + @"\Autodesk\AutoCAD LT\R20\ACADLT-E001:409" }, list[0].Take(3), StringComparer.OrdinalIgnoreCase);
            Assert.EndsWith("progeCAD 2013 Professional", list[1][0]);
            Assert.Equal(Root + @"\ProgeSoft\progeCAD\R13\Professional", list[1][2], true);
            Assert.EndsWith("ZWCAD 2020", list[2][0]);
            Assert.Equal(new[] { @"C:\Program Files\ZWCAD 2020", Root + @"\ZWSOFT\ZWCAD\2020" }, list[2].Skip(1).Take(2), StringComparer.OrdinalIgnoreCase);
        }
        finally
        {
            Registry.LocalMachine.DeleteSubKeyTree(Root, false);
        }
    }

    [Fact]
    public void ReturnFileHoldsTheEncodedSerialAndReadsBack()
    {
        string file = Path.Combine(TestDir.Folder("cde"), "SendToIxdeRoSupport.cde");
        BinaryReadWriteClass brw = new BinaryReadWriteClass();
        // A file that has not been written yet reads back as an empty string.
        Assert.Equal(string.Empty, brw.ReadBinary(file));
        using (RegistryKey k = Registry.CurrentUser.CreateSubKey(Vars.HKEY_CURRENT_USER_SETTINGS))
        {
            // This settings key is shared with the rest of the program, so right after writing,
            // the previous SerialKey is restored, or deleted when there was none.
            object before = k.GetValue("SerialKey");
            try
            {
                k.SetValue("SerialKey", "BRD-1234-5678");
                brw.WriteBinary(file);
            }
            finally
            {
                if (before == null) k.DeleteValue("SerialKey"); else k.SetValue("SerialKey", before);
            }
        }
        // The read happens after the registry was restored, so the serial comes from the file; it
        // is stored encoded, and GblVal.Dycrypt recovers it.
        string read = brw.ReadBinary(file);
        Assert.NotEqual("BRD-1234-5678", read);
        Assert.Equal("BRD-1234-5678", brandui.GblVal.Dycrypt(read));
    }

    [Fact]
    public void UpdateCheckReportsConnectionErrorNewVersionAndNoUpdate()
    {
        Vars.SetupVersion = "5.0";
        // Nothing is expected to answer at port 1 on the local machine, which gives
        // ConnectionError.
        Vars.UpdateManifestAddress = "http://127.0.0.1:1/IxdeRoBRAND.manifest";
        Assert.Equal(UpdateStatus.ConnectionError, UpdaterBL.CheckForUpdate((a, n, d) => { }));

        string manifest = Path.Combine(TestDir.Folder("manifest"), "IxdeRoBRAND.manifest");
        // The manifest address can be a local file path.
        Vars.UpdateManifestAddress = manifest;
        Version shown = null;
        new XDocument(new XElement("manifest", new XElement("version", "5.1"), new XElement("date", "2024-03-07"))).Save(manifest);
        // Version 5.1 is newer than SetupVersion 5.0, and the callback receives it as its second
        // argument.
        Assert.Equal(UpdateStatus.NewVersionAvailable, UpdaterBL.CheckForUpdate((a, n, d) => shown = n));
        Assert.Equal(new Version(5, 1), shown);

        new XDocument(new XElement("manifest", new XElement("version", "5.0"), new XElement("date", "2024-03-07"))).Save(manifest);
        // For an equal version the callback is not expected to run; shown keeps 5.1, so NotNull
        // proves it was never called.
        Assert.Equal(UpdateStatus.NoUpdate, UpdaterBL.CheckForUpdate((a, n, d) => shown = null));
        Assert.NotNull(shown);
    }

    [Fact]
    public void SysFileIsReadIntoGblValAndAbsentFileLeavesNull()
    {
        string sys = Path.Combine(TestDir.Folder("sys"), "IxdeRoBRAND.sys");
        RegisterBL reg = new RegisterBL();
        reg.Serialise(sys, new IxdeRoRegistry { SerialKey = "BRD-1", TotalDays = "365" });
        // Loading the written file fills GblVal.IxdeRoReg; loading a missing file then sets it to
        // null instead of keeping the earlier value.
        reg.DeSerialise1(sys);
        Assert.Equal("365", GblVal.IxdeRoReg.TotalDays);
        reg.DeSerialise1(sys + ".saknas");
        Assert.Null(GblVal.IxdeRoReg);
    }

    [Fact]
    public void EmbeddedBranduiIsWrittenOut()
    {
        string dest = Path.Combine(TestDir.Folder("res"), "brandui.dll");
        new Copyfile().readResDest("brandui.dll", dest, typeof(Vars).Assembly);
        // GetAssemblyName reads the written file's metadata and throws if the file is not an
        // assembly, so this checks that an assembly named brandui came out.
        Assert.Equal("brandui", AssemblyName.GetAssemblyName(dest).Name);
    }

    [Fact]
    public void MaintenanceEditorSavesWhatTheUserChanged()
    {
        string dir = TestDir.Folder("grid");
        string config = Path.Combine(dir, "IxdeRoBRANDLT.config");
        // TotalDays starts at 30 in both the config and the .sys file, and DaysLeft at 30 in the
        // registry. Registered and SerialKey show that values nobody edits survive the save.
        File.WriteAllText(config, "<configuration><appSettings><add key=\"TotalDays\" value=\"30\" /><add key=\"Registered\" value=\"true\" /></appSettings></configuration>");
        string sys = Path.Combine(dir, "IxdeRoBRAND.sys");
        GblVal.SerialiseObject(new IxdeRoRegistry { SerialKey = "BRD-1", TotalDays = "30" }, sys);
        const string key = @"Software\DraleVelTest";
        RFunct.WriteValue(Registry.CurrentUser, key, "DaysLeft", "30");
        try
        {
            frmGrid grid = new frmGrid { regKey = key, configfile = config, sysfile = sys };
            grid.frmGridLoad();
            // The Windows Forms timer fires inside the message loop of ShowDialog and stops itself
            // at once, so the edits and the Spara click happen only once. Column 1 holds the
            // setting name and column 2 its value.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (o, e) =>
            {
                timer.Stop();
                foreach (DataGridViewRow row in grid.Controls.OfType<DataGridView>().First().Rows)
                    if ((string)row.Cells[1].Value == "DaysLeft" || (string)row.Cells[1].Value == "TotalDays")
                        row.Cells[2].Value = "60";
                grid.Controls.OfType<FlowLayoutPanel>().First().Controls.OfType<Button>().First(b => b.Text == "Spara").PerformClick();
            };
            timer.Start();
            // Spara is expected to close the dialog with OK and to write 60 to the registry, the
            // config file and the .sys file alike.
            Assert.Equal(DialogResult.OK, grid.ShowDialog());
            Assert.Equal("60", RFunct.ReadValue(Registry.CurrentUser, key, "DaysLeft"));
            string saved = File.ReadAllText(config);
            Assert.Contains("key=\"TotalDays\" value=\"60\"", saved);
            Assert.Contains("key=\"Registered\" value=\"true\"", saved);
            IxdeRoRegistry reg = GblVal.DeserialiseObject<IxdeRoRegistry>(sys);
            Assert.Equal("60", reg.TotalDays);
            Assert.Equal("BRD-1", reg.SerialKey);
        }
        finally
        {
            Registry.CurrentUser.DeleteSubKeyTree(key, false);
        }
    }
}

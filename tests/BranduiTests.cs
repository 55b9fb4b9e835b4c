/*
 * Exercises brandui from the CAD program's side. Host calls public static methods of
 * brandui.Exports by name through reflection and reads the host's environment and system variables
 * through libcadhost.so. Host.Configure runs first in each test, so that brandui's .config file
 * and GblVal name the same module (acad or icad) and folder. DialogAnswer answers dialogs raised
 * inside those calls, so a modal form cannot stall a test. The licence tests seed registry keys
 * and an IxdeRoBRAND.sys file through Install and remove the keys in Dispose, which the
 * constructor also runs so leftovers from an earlier run are cleared first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using brandui;
using Microsoft.Win32;
using Xunit;

/// <summary>
/// The CAD program's side: calls brandui's exported entry points by name and reads the host's variables.
/// </summary>
public static class Host
{
    /// <summary>
    /// The environment reader marshals its strings as UTF-16, while GetVar and SetVar marshal
    /// theirs as ANSI; changing a CharSet changes how names such as BTEXTHOJD and values like
    /// "Texthöjd 5,0 mm" reach the native side.
    /// </summary>
    [DllImport("libcadhost.so", CharSet = CharSet.Unicode)]
    static extern int acedGetEnv(string sym, StringBuilder var);
    [DllImport("libcadhost.so", CharSet = CharSet.Ansi)]
    static extern int GetVar(string sym, StringBuilder var);
    [DllImport("libcadhost.so", CharSet = CharSet.Ansi)]
    public static extern int SetVar(string var, double val);

    public static string Env(string name)
    {
        // The native call writes into this 1024-character buffer, and its int result is not
        // checked, so the caller gets only what was written there.
        StringBuilder sb = new StringBuilder(1024);
        acedGetEnv(name, sb);
        return sb.ToString();
    }

    public static string Var(string name)
    {
        StringBuilder sb = new StringBuilder(1024);
        GetVar(name, sb);
        return sb.ToString();
    }

    public static object Call(string entry, params object[] args)
    {
        // Finds brandui.Exports in the assembly holding BrandUIClass and invokes the named public
        // static method with no instance; an entry with no arguments gets null instead of an empty
        // array. A name with overloads makes GetMethod throw AmbiguousMatchException. Results come
        // back boxed, so Assert.Equal(1, Host.Call(...)) compares a boxed int, and an exception
        // inside the entry reaches the test wrapped in TargetInvocationException.
        return typeof(BrandUIClass).Assembly.GetType("brandui.Exports").GetMethod(entry).Invoke(null, args.Length == 0 ? null : args);
    }

    /// <summary>
    /// Points brandui.exe.config at a fresh config folder holding the shipped files, for the given CAD program.
    /// </summary>
    public static string Configure(string parentModule)
    {
        // File.Copy without overwrite throws when a file of that name already exists, so the
        // folder returned by TestDir.Folder must not already hold these three files.
        string dir = TestDir.Folder("brandui");
        foreach (string file in new[] { "properties.config", "IxdeRoBRANDLTLine.config", "CADdirekt_BRAND_Manual.pdf" })
            File.Copy(TestDir.Shipped(file), Path.Combine(dir, file));
        // The config file sits beside brandui's assembly. SelectSingleNode returns null when an
        // appSettings entry is missing, and .Value then throws NullReferenceException. The file is
        // rewritten on every call, so a test can call Configure again to switch module partway
        // through, as the SetEnv test does with icad.
        string configFile = typeof(BrandUIClass).Assembly.Location + ".config";
        XmlDocument config = new XmlDocument();
        config.Load(configFile);
        config.SelectSingleNode("//appSettings/add[@key='ParentModuleName']/@value").Value = parentModule;
        config.SelectSingleNode("//appSettings/add[@key='configPath']/@value").Value = dir;
        config.Save(configFile);
        GblVal.ParentModuleName = parentModule;
        GblVal.AppPath = dir;
        return dir;
    }
}

/// <summary>
/// Answers the dialogs that open while it lives, as a user would: a timer finds each new visible form and hands it to the answer.
/// </summary>
public sealed class DialogAnswer : IDisposable
{
    /// <summary>
    /// A Windows Forms timer raises Tick on the thread that created it, and only while that thread
    /// runs a message loop. Answers are therefore given inside the modal loop of a dialog that the
    /// call under test is waiting on, polling every 100 ms.
    /// </summary>
    readonly Timer timer = new Timer { Interval = 100 };
    readonly HashSet<Form> answered = new HashSet<Form>();
    public readonly List<string> Seen = new List<string>();

    public DialogAnswer(Func<Form, bool> answer)
    {
        timer.Tick += (s, e) =>
        {
            // The open forms are copied first because an answer may close a form, and changing
            // OpenForms while enumerating it would throw.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                // A form is marked before its answer runs, so later ticks skip it. When the answer
                // returns false, as Click does when no button matches, the mark is removed; the
                // form is then tried again on each following tick and added to Seen each time.
                if (!form.Visible || answered.Contains(form))
                    continue;
                Seen.Add(form.GetType().Name + ": " + Text(form));
                answered.Add(form);
                if (!answer(form))
                    answered.Remove(form);
            }
        };
        timer.Start();
    }

    public static string Text(Form form)
    {
        // Message-box forms that keep their text in a private msgbox_text field give that text, so
        // tests can match on the message; any other form gives its caption.
        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        return text != null ? (string)text.GetValue(form) : form.Text;
    }

    public static bool Click(Form form, DialogResult result)
    {
        // Picks the first button whose DialogResult equals the wanted one, e.g. Yes or No on
        // FrmDateInterrupt, and clicks it as a user would.
        Button button = form.Controls.OfType<Button>().FirstOrDefault(b => b.DialogResult == result);
        if (button == null)
            return false;
        button.PerformClick();
        return true;
    }

    public void Dispose()
    {
        // Stops the polling; forms that are still open stay open.
        timer.Dispose();
    }
}

public class BranduiTests
{
    [Fact]
    public void SetDefaultSettingsAddsTextStylesAndAppliesCPropertiesToTheHost()
    {
        string dir = Host.Configure("acad");
        // The working database starts out as a new Database, so Isocp2 in the style list below
        // must have been added by SetDefaultSettings.
        Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase = new Autodesk.AutoCAD.DatabaseServices.Database();
        // Set before the first call, while no cproperties.config exists yet, so the assert after
        // that call shows it leaves this loaded value alone.
        iutility.Properties.SysNameEW60VALUE = "före";
        Host.Call("SetDefaultSettings");
        Assert.Contains("Isocp2", iutility.DLLWrapper.GetTextStyleList());
        Assert.Equal("före", iutility.Properties.SysNameEW60VALUE);

        // cproperties.config is the shipped properties.config with two quoted values swapped. If
        // the shipped file lacks those exact strings, Replace does nothing and the asserts on
        // SysNameEW60 and BTEXTHOJD fail.
        string cproperties = File.ReadAllText(Path.Combine(dir, "properties.config")).Replace("\"EW 60\"", "\"Sprinkler EW\"").Replace("\"Texthöjd 2,5 mm\"", "\"Texthöjd 5,0 mm\"");
        File.WriteAllText(Path.Combine(dir, "cproperties.config"), cproperties);
        // LTSCALE starts at 10 and is expected back at 1. TEXTSIZE is expected to be 5, the 5,0 mm
        // label times the new scale of 1; in the SetEnv test a scale of 100 gives 350 for 3,5 mm.
        Host.SetVar("LTSCALE", 10);
        Host.Call("SetDefaultSettings");
        Assert.Equal("Sprinkler EW", Host.Env("SysNameEW60"));
        Assert.Equal("Continuous", Host.Env("LayLTREI120"));
        Assert.Equal("Texthöjd 5,0 mm", Host.Env("BTEXTHOJD"));
        Assert.Equal("1", Host.Var("LTSCALE"));
        Assert.Equal("5", Host.Var("TEXTSIZE"));
        Assert.Equal("Arial", Host.Var("TEXTSTYLE"));
        Assert.Equal("acad", Host.Env("ParentModuleName"));
    }

    [Fact]
    public void PropertyListHoldsSeventyTwoGroupsOfSixSystemSettings()
    {
        Host.Configure("icad");
        iutility.Properties.Load(TestDir.Shipped("properties.config"));
        // The scale set here is expected back as the string "20" under BLTSCALEFACTOR in the
        // loaded data.
        Host.SetVar("LTSCALE", 20);
        PropertiesBL bl = new PropertiesBL();
        bl.LoadPropertyList();
        // Holds one entry per fire class group, keyed by group name such as "Brandklass EI30".
        // Each entry holds six keys in the fixed order asserted below, all ending in the class
        // suffix.
        Assert.Equal(72, bl.savedata.Count);
        iutility.DataMap ei30 = (iutility.DataMap)bl.savedata["Brandklass EI30"];
        Assert.Equal(new[] { "SysNameEI30", "LayColEI30", "SysColEI30", "LayLTEI30", "SysLTEI30", "SysLTWEI30" }, ei30.Keys);
        Assert.Equal("EI 30", ei30.GetStrParam("SysNameEI30"));
        // data holds every key of every group plus six more, among them BLTSCALEFACTOR: 6 + 72 × 6
        // = 438.
        Assert.Equal(6 + 72 * 6, bl.data.Keys.Length);
        Assert.Equal("20", bl.data.GetStrParam("BLTSCALEFACTOR"));
    }

    [Fact]
    public void SetEnvTurnsTheHeightLabelIntoTextSizeAndUpdatesFieldsAndFile()
    {
        string dir = Host.Configure("acad");
        iutility.Properties.Load(TestDir.Shipped("properties.config"));
        // With LTSCALE 100, the label "Texthöjd 3,5 mm" is expected to give TEXTSIZE 350 (3.5 ×
        // 100) and BHDTEXT "3.5" with a point. The system name is expected to reach both
        // Properties and the host environment.
        Host.SetVar("LTSCALE", 100);
        iutility.DataMap data = new iutility.DataMap();
        data["BTEXTHOJD"] = "Texthöjd 3,5 mm";
        data["SysNameRE90"] = "Ventilation";
        new SetEnvBL().SetEnv(data);
        Assert.Equal("350", Host.Var("TEXTSIZE"));
        Assert.Equal("3.5", Host.Env("BHDTEXT"));
        Assert.Equal("3.5", iutility.Properties.BHDTEXTVALUE);
        Assert.Equal("Ventilation", iutility.Properties.SysNameRE90VALUE);
        Assert.Equal("Ventilation", Host.Env("SysNameRE90"));
        // ReadAllText throws when the file is absent, so this also requires SetEnv to have written
        // cproperties.config, though without the new name.
        Assert.DoesNotContain("Ventilation", File.ReadAllText(Path.Combine(dir, "cproperties.config")));

        // For this label the test expects the label itself to be stored while the height stays at
        // 3.5.
        data["BTEXTHOJD"] = "Texthöjd 2,7 mm";
        new SetEnvBL().SetEnv(data);
        Assert.Equal("3.5", iutility.Properties.BHDTEXTVALUE);
        Assert.Equal("Texthöjd 2,7 mm", iutility.Properties.BTEXTHOJDVALUE);

        // Under sv-SE the decimal separator is a comma, yet "2,5" must still give 250 at scale
        // 100, so the conversion may not depend on the current culture. The finally block restores
        // the culture for later tests.
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("sv-SE");
        try
        {
            data["BTEXTHOJD"] = "Texthöjd 2,5 mm";
            new SetEnvBL().SetEnv(data);
            Assert.Equal("250", Host.Var("TEXTSIZE"));

            // Switching to icad with LTSCALE 0.5 is expected to give TEXTSIZE 1.25 (2.5 × 0.5) and
            // to open no dialog at all. The answer closes any dialog that does open, so the Seen
            // assert fails instead of the test hanging.
            Host.Configure("icad");
            Host.SetVar("LTSCALE", 0.5);
            using (DialogAnswer answer = new DialogAnswer(f => { f.Close(); return true; }))
            {
                new SetEnvBL().SetEnv(data);
                Assert.Empty(answer.Seen);
            }
            Assert.Equal("1.25", Host.Var("TEXTSIZE"));
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }
    }

    [Fact]
    public void SaveBLWritesTheTemplateAndSkipsKeysTheFileLacks()
    {
        string dir = Host.Configure("acad");
        iutility.DataMap data = new iutility.DataMap();
        data["SysNameE15"] = "Brandlarm";
        // Saknas does not appear in the template, and the test expects it to be dropped instead of
        // written.
        data["Saknas"] = "x";
        string saved = Path.Combine(dir, "export.config");
        SaveBL.SaveProperties(saved, data);
        iutility.Properties.Load(saved);
        Assert.Equal("Brandlarm", iutility.Properties.SysNameE15VALUE);

        // A hand-written file holding only SysNameE15. Appending must change its VALUE in place,
        // so the node count stays 1, with no second SysNameE15 and no Saknas entry added.
        File.WriteAllText(saved, "<configuration><setting ENV=\"SysNameE15\" VALUE=\"a\" /></configuration>");
        data["SysNameE15"] = "Sprinkler";
        SaveBL.AppendProperties(saved, data);
        XmlDocument doc = new XmlDocument();
        doc.Load(saved);
        Assert.Equal(1, doc.DocumentElement.ChildNodes.Count);
        Assert.Equal("Sprinkler", doc.DocumentElement.FirstChild.Attributes["VALUE"].Value);
    }
}

public class BranduiManualTests
{
    /// <summary>
    /// The test makes the outcome of Command1 depend on the DisplayName values it writes beneath
    /// this HKLM key.
    /// </summary>
    const string Uninstall = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

    [Fact]
    public void Command1HandsTheManualToTheDesktopOnlyWithAPdfReader()
    {
        string dir = Host.Configure("acad");
        string opened = Path.Combine(dir, "opened.txt");
        string manual = Path.Combine(dir, "CADdirekt_BRAND_Manual.pdf");
        // Mono starts a file that can be executed itself, so the manual here records that it was started.
        File.WriteAllText(manual, "#!/bin/sh\necho \"$0\" > " + opened + "\n");
        // WaitForExit makes sure the script is executable before Command1 can start it.
        System.Diagnostics.Process.Start("chmod", "+x " + manual).WaitForExit();
        try
        {
            // Only an unrelated entry exists, plus an empty Wow6432Node uninstall key, so no PDF
            // reader is listed. Command1 is expected to return 0, show exactly one message naming
            // Acrobat Reader, and leave the manual unstarted.
            Registry.LocalMachine.CreateSubKey(Uninstall + "\\Kalkyl").SetValue("DisplayName", "Kalkylprogram");
            Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
            using (DialogAnswer answer = new DialogAnswer(f => { f.Close(); return true; }))
            {
                Assert.Equal(0, Host.Call("Command1"));
                Assert.Contains("Acrobat Reader för att läsa manualen till IxdeRo BRAND", answer.Seen.Single());
            }
            Assert.False(File.Exists(opened));

            // Once a DisplayName naming Acrobat Reader is present, the same call is expected to
            // start the manual.
            Registry.LocalMachine.CreateSubKey(Uninstall + "\\Reader").SetValue("DisplayName", "Adobe Acrobat Reader DC");
            Host.Call("Command1");
            // Starting the file does not wait for it, so the test polls for the script's output
            // for up to 50 × 100 ms, five seconds.
            for (int i = 0; i < 50 && !File.Exists(opened); i++)
                System.Threading.Thread.Sleep(100);
            // $0 holds the path the script was started by, so this shows that Command1 started
            // exactly the manual in the configured folder.
            Assert.Equal(manual, File.ReadAllText(opened).Trim());
        }
        finally
        {
            // Only the two added entries are removed; passing false keeps cleanup quiet when an
            // entry was never created.
            Registry.LocalMachine.DeleteSubKeyTree(Uninstall + "\\Reader", false);
            Registry.LocalMachine.DeleteSubKeyTree(Uninstall + "\\Kalkyl", false);
        }
    }
}

public class BranduiLicenceTests : IDisposable
{
    const string SettingsKey = "Software\\IxdeRoBRAND\\Settings";
    const string UninstallKey = "Software\\wow6432node\\microsoft\\windows\\currentversion\\uninstall\\{57406ABE-89B7-4DC9-A508-A57DE68F245D}";
    /// <summary>
    /// xUnit builds a new instance for each test, so every test configures brandui for acad afresh
    /// before the constructor clears the licence keys.
    /// </summary>
    readonly string dir = Host.Configure("acad");

    public BranduiLicenceTests()
    {
        Dispose();
    }

    static string Day(int fromToday)
    {
        // Dates are stored encrypted in dd-MM-yyyy form; Day(-31) encrypts the date 31 days ago,
        // and Day(2) the date two days ahead.
        return GblVal.Encrypt(DateTime.Today.AddDays(fromToday).ToString("dd-MM-yyyy"));
    }

    /// <summary>
    /// An install whose registry and .sys file agree: the trial started installedDaysAgo, last used usedDaysAgo.
    /// </summary>
    void Install(int installedDaysAgo, int usedDaysAgo, string sysUse = null)
    {
        // Writes the same encrypted Install and Use dates to the user settings key, the machine
        // uninstall key and IxdeRoBRAND.sys. sysUse lets the file's Use date differ: with
        // Install(2, 1, Day(-2)) the registry says one day ago and the file says two.
        Dispose();
        RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey);
        key.SetValue("Install", Day(-installedDaysAgo));
        key.SetValue("Use", Day(-usedDaysAgo));
        key.SetValue("Registered", "false");
        RegistryKey machine = Registry.LocalMachine.CreateSubKey(UninstallKey);
        machine.SetValue("Install", Day(-installedDaysAgo));
        machine.SetValue("Use", Day(-usedDaysAgo));
        IxdeRoRegistry reg = new IxdeRoRegistry { Install = Day(-installedDaysAgo), Use = sysUse ?? Day(-usedDaysAgo), Registered = "false", WindowsUserName = Environment.UserDomainName + "\\" + Environment.UserName };
        GblVal.SerialiseObject(reg, Path.Combine(dir, "IxdeRoBRAND.sys"));
    }

    string Black()
    {
        // An absent Black value gives an empty string through Convert.ToString; a missing Settings
        // key makes OpenSubKey return null, and this line then throws.
        return Convert.ToString(Registry.CurrentUser.OpenSubKey(SettingsKey).GetValue("Black"));
    }

    string Log()
    {
        return File.ReadAllText(Path.Combine(dir, "Log.txt"));
    }

    /// <summary>
    /// Says Yes or No to FrmDateInterrupt; in the registration dialog registers, then cancels; closes message boxes.
    /// </summary>
    static DialogAnswer User(DialogResult interrupt)
    {
        return new DialogAnswer(f =>
        {
            if (f is FrmDateInterrupt)
                return DialogAnswer.Click(f, interrupt);
            SecureApp.Form1 form1 = f as SecureApp.Form1;
            if (form1 != null)
            {
                // BeginInvoke queues the two clicks to run after the Tick handler returns.
                // Register raises its own message, which a later tick closes, and Cancel then
                // closes the registration form.
                form1.BeginInvoke((Action)(() => { form1.btnRegister.PerformClick(); form1.btnCancel.PerformClick(); }));
                return true;
            }
            f.Close();
            return true;
        });
    }

    public void Dispose()
    {
        // Deletion ignores keys that are absent, so Dispose also clears state before a test.
        Registry.CurrentUser.DeleteSubKeyTree(SettingsKey, false);
        Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, false);
    }

    [Fact]
    public void ValidateLicenseWithoutSysFileLogsBlackListsAndOffersRegistration()
    {
        using (DialogAnswer user = User(DialogResult.No))
        {
            Assert.Equal(1, Host.Call("ValidateLicense"));
            // Seen entries read "TypeName: text", so the part before the first colon names the
            // form. Only FrmDateInterrupt is expected, because answering it No should open nothing
            // else.
            Assert.Equal(new[] { "FrmDateInterrupt" }, user.Seen.Select(s => s.Split(':')[0]));
        }
        Assert.Contains("IxdeRoReg is null", Log());
        Assert.Contains("regKey == null || regKeywinunintall == null", Log());
        Assert.Contains("installvalue == null || installvalue == string.Empty", Log());
        Assert.Equal("true", Black());
    }

    [Fact]
    public void ValidateLicenseWithEndedTrialOffersRegistrationWhichIsRefused()
    {
        // A trial begun 31 days ago is expected to have ended. Answering Yes leads to the
        // registration form, whose Register click reports that the registration service could not
        // be reached.
        Install(31, 1);
        using (DialogAnswer user = User(DialogResult.Yes))
        {
            Assert.Equal(1, Host.Call("ValidateLicense"));
            Assert.Contains(user.Seen, s => s.Contains("Registreringstjänsten kunde inte nås"));
            Assert.Contains(user.Seen, s => s.StartsWith("Form1"));
        }
        Assert.Contains("the trial has ended", Log());
        Assert.Equal("true", Black());
        Assert.NotEqual("true", Convert.ToString(Registry.CurrentUser.OpenSubKey(SettingsKey).GetValue("Registered")));
    }

    [Fact]
    public void ValidateLicenseWhenSysFileAndRegistryDisagree()
    {
        // The install date matches everywhere, but the file's Use date is a day older than the
        // registry's, so only the use mismatch is expected in the log.
        Install(2, 1, Day(-2));
        using (DialogAnswer user = User(DialogResult.No))
        {
            Assert.Equal(1, Host.Call("ValidateLicense"));
            Assert.Single(user.Seen);
        }
        Assert.Contains("(usevalue != cadreg.Use)", Log());
        Assert.DoesNotContain("(installvalue != cadreg.Install)", Log());
        Assert.Equal("true", Black());
    }

    [Fact]
    public void SecureRefusesEndedLicencesAndTurnedBackClocks()
    {
        // globalPath names the same Settings key that Install writes.
        Secure secure = new Secure { globalPath = SettingsKey };
        // A last use two days in the future makes the clock read earlier than that use, and the
        // licence is refused.
        Install(3, -2);
        using (User(DialogResult.No))
            Assert.False(secure.Algorithm("", SettingsKey));
        Assert.Contains("the clock reads earlier than the last use", Log());
        Assert.Equal("true", Black());

        Install(400, 0);
        RegistryKey key = Registry.CurrentUser.CreateSubKey(SettingsKey);
        key.SetValue("Registered", "true");
        // A registered install with no TotalDays or RegisteredDate is expected to report "error".
        Assert.Equal("error", secure.dayDifPutPresent_3year());
        key.SetValue("TotalDays", "365");
        key.SetValue("RegisteredDate", Day(-375));
        // With 365 total days, a registration 375 days old is expected to be accepted with
        // DaysLeft 20; one 396 days old is reported as expired and refused.
        Assert.True(secure.Algorithm("nyckel", SettingsKey));
        Assert.Equal("20", Convert.ToString(key.GetValue("DaysLeft")));
        key.SetValue("RegisteredDate", Day(-396));
        Assert.Equal("expired", secure.dayDifPutPresent_3year());
        using (User(DialogResult.No))
            Assert.False(secure.Algorithm("nyckel", SettingsKey));
        Assert.Contains("the licence has expired", Log());
    }

    [Fact]
    public void RegisterProductOpensTheRegistrationDialogModalAndModelessAndIsRefused()
    {
        Install(1, 0);
        using (DialogAnswer user = User(DialogResult.No))
        {
            // The Start menu entry is expected to show the registration dialog and return only
            // after User has registered, seen the failure message and cancelled.
            Host.Call("RegisterProductStartMenu");
            Assert.Contains(user.Seen, s => s.Contains("Registreringstjänsten kunde inte nås"));
        }
        // RegisterProduct returns with the registration form still open, so the test finds that
        // form and drives it directly.
        Host.Call("RegisterProduct");
        SecureApp.Form1 form = Application.OpenForms.OfType<SecureApp.Form1>().Single();
        Assert.True(form.Visible);
        using (DialogAnswer user = User(DialogResult.No))
        {
            form.btnRegister.PerformClick();
            Assert.Contains(user.Seen, s => s.Contains("Registreringstjänsten kunde inte nås"));
        }
        form.btnCancel.PerformClick();
        Assert.Empty(Application.OpenForms.OfType<SecureApp.Form1>());
        // Registered keeps the "false" that Install wrote, since registration never succeeded.
        Assert.Equal("false", Convert.ToString(Registry.CurrentUser.OpenSubKey(SettingsKey).GetValue("Registered")));
    }
}

public class BranduiMainDialogTests
{
    [Fact]
    public void MainDialogOkAppliesHeightAndSystemNameToTheHostAndCProperties()
    {
        string dir = Host.Configure("icad");
        Host.SetVar("LTSCALE", 100);
        GblVal.MainTabIndex = 0;
        GblVal.brand = "Brandklass EI";
        GblVal.klass = "30";
        using (new DialogAnswer(f =>
        {
            frmMain main = f as frmMain;
            if (main == null)
            {
                f.Close();
                return true;
            }
            // The edits are queued with BeginInvoke so they run after the tick, in the dialog's
            // own loop; OK is expected to close the dialog and let RunUI return.
            main.BeginInvoke((Action)(() =>
            {
                main.cmbTextHeight.SelectedItem = "Texthöjd 5,0 mm";
                main.txtSysName.Text = "Sprinkler EI30";
                main.btnOK.PerformClick();
            }));
            return true;
        }))
        {
            BrandUIClass.RunUI();
        }
        string saved = File.ReadAllText(Path.Combine(dir, "cproperties.config"));
        Assert.Contains("ENV=\"SysNameEI30\" VALUE=\"Sprinkler EI30\"", saved);
        Assert.Contains("ENV=\"BTEXTHOJD\" VALUE=\"Texthöjd 5,0 mm\"", saved);
        // SysNameEI60 was not edited, yet the file holds it with its default, so the whole set is
        // saved, not just the changes.
        Assert.Contains("ENV=\"SysNameEI60\" VALUE=\"EI 60\"", saved);
        Assert.Equal("Sprinkler EI30", Host.Env("SysNameEI30"));
        Assert.Equal("5", Host.Env("BHDTEXT"));
        // LTSCALE stays at 100, and TEXTSIZE becomes 500, which is 5.0 × 100.
        Assert.Equal("100", Host.Var("LTSCALE"));
        Assert.Equal("500", Host.Var("TEXTSIZE"));
    }

    [Fact]
    public void RunUIOpensOnTheGivenTabAndFireClass()
    {
        Host.Configure("acad");
        string shown = null;
        using (new DialogAnswer(f =>
        {
            // Any other form would make this cast throw, so the test expects frmMain to be the
            // only dialog that opens.
            frmMain main = (frmMain)f;
            shown = main.tabMain.SelectedIndex + " " + main.cmbBrand.Text + " " + main.cmbKlass.Text + " " + main.txtSysName.Text;
            main.BeginInvoke((Action)(() => main.btnCancel.PerformClick()));
            return true;
        }))
        {
            Host.Call("RunUI", 1, "Brandklass REI", "60C");
        }
        // Expects tab 1, the given fire class and class, and a system name built from them, "REI
        // 60C". Cancel is expected to write no cproperties.config.
        Assert.Equal("1 Brandklass REI 60C REI 60C", shown);
        Assert.False(File.Exists(Path.Combine(GblVal.AppPath, "cproperties.config")));
    }
}

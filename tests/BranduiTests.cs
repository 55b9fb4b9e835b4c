using System;
using System.Collections.Generic;
using System.Configuration;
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
    [DllImport("libcadhost.so", CharSet = CharSet.Unicode)]
    static extern int acedGetEnv(string sym, StringBuilder var);
    [DllImport("libcadhost.so", CharSet = CharSet.Ansi)]
    static extern int GetVar(string sym, StringBuilder var);
    [DllImport("libcadhost.so", CharSet = CharSet.Ansi)]
    public static extern int SetVar(string var, double val);

    public static string Env(string name)
    {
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
        return typeof(BrandUIClass).Assembly.GetType("brandui.Exports").GetMethod(entry).Invoke(null, args.Length == 0 ? null : args);
    }

    /// <summary>
    /// Points brandui.exe.config at a fresh config folder holding the shipped files, for the given CAD program.
    /// </summary>
    public static string Configure(string parentModule)
    {
        string dir = TestDir.Folder("brandui");
        foreach (string file in new[] { "properties.config", "IxdeRoBRANDLTLine.config", "CADdirekt_BRAND_Manual.pdf" })
            File.Copy(TestDir.Shipped(file), Path.Combine(dir, file));
        Configuration config = ConfigurationManager.OpenExeConfiguration(typeof(BrandUIClass).Assembly.Location);
        config.AppSettings.Settings["ParentModuleName"].Value = parentModule;
        config.AppSettings.Settings["configPath"].Value = dir;
        config.Save();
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
    readonly Timer timer = new Timer { Interval = 100 };
    readonly HashSet<Form> answered = new HashSet<Form>();
    public readonly List<string> Seen = new List<string>();

    public DialogAnswer(Func<Form, bool> answer)
    {
        timer.Tick += (s, e) =>
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (!form.Visible || answered.Contains(form))
                    continue;
                Seen.Add(form.GetType().Name + ": " + Text(form));
                if (answer(form))
                    answered.Add(form);
            }
        };
        timer.Start();
    }

    public static string Text(Form form)
    {
        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
        return text != null ? (string)text.GetValue(form) : form.Text;
    }

    public static bool Click(Form form, DialogResult result)
    {
        Button button = form.Controls.OfType<Button>().FirstOrDefault(b => b.DialogResult == result);
        if (button == null)
            return false;
        button.PerformClick();
        return true;
    }

    public void Dispose()
    {
        timer.Dispose();
    }
}

public class BranduiTests
{
    const string SettingsKey = "Software\\IxdeRoBRAND\\Settings";

    [Fact]
    public void SetDefaultSettingsAddsTextStylesAndAppliesCPropertiesToTheHost()
    {
        string dir = Host.Configure("acad");
        Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase = new Autodesk.AutoCAD.DatabaseServices.Database();
        iutility.Properties.SysNameEW60VALUE = "före";
        Host.Call("SetDefaultSettings");
        Assert.Contains("Isocp2", iutility.DLLWrapper.GetTextStyleList());
        Assert.Equal("före", iutility.Properties.SysNameEW60VALUE);

        string cproperties = File.ReadAllText(Path.Combine(dir, "properties.config")).Replace("\"EW 60\"", "\"Sprinkler EW\"").Replace("\"Texthöjd 2,5 mm\"", "\"Texthöjd 5,0 mm\"");
        File.WriteAllText(Path.Combine(dir, "cproperties.config"), cproperties);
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
        Host.SetVar("LTSCALE", 20);
        PropertiesBL bl = new PropertiesBL();
        bl.LoadPropertyList();
        Assert.Equal(72, bl.savedata.Count);
        iutility.DataMap ei30 = (iutility.DataMap)bl.savedata["Brandklass EI30"];
        Assert.Equal(new[] { "SysNameEI30", "LayColEI30", "SysColEI30", "LayLTEI30", "SysLTEI30", "SysLTWEI30" }, ei30.Keys);
        Assert.Equal("EI 30", ei30.GetStrParam("SysNameEI30"));
        Assert.Equal(6 + 72 * 6, bl.data.Keys.Length);
        Assert.Equal("20", bl.data.GetStrParam("BLTSCALEFACTOR"));
    }

    [Fact]
    public void SetEnvTurnsTheHeightLabelIntoTextSizeAndUpdatesFieldsAndFile()
    {
        string dir = Host.Configure("acad");
        iutility.Properties.Load(TestDir.Shipped("properties.config"));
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
        Assert.DoesNotContain("Ventilation", File.ReadAllText(Path.Combine(dir, "cproperties.config")));

        data["BTEXTHOJD"] = "Texthöjd 2,7 mm";
        new SetEnvBL().SetEnv(data);
        Assert.Equal("3.5", iutility.Properties.BHDTEXTVALUE);
        Assert.Equal("Texthöjd 2,7 mm", iutility.Properties.BTEXTHOJDVALUE);
    }

    [Fact]
    public void SaveBLWritesTheTemplateAndSkipsKeysTheFileLacks()
    {
        string dir = Host.Configure("acad");
        iutility.DataMap data = new iutility.DataMap();
        data["SysNameE15"] = "Brandlarm";
        data["Saknas"] = "x";
        string saved = Path.Combine(dir, "export.config");
        SaveBL.SaveProperties(saved, data);
        iutility.Properties.Load(saved);
        Assert.Equal("Brandlarm", iutility.Properties.SysNameE15VALUE);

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
    const string Uninstall = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

    [Fact]
    public void Command1HandsTheManualToTheDesktopOnlyWithAPdfReader()
    {
        string dir = Host.Configure("acad");
        string opened = Path.Combine(dir, "opened.txt");
        string manual = Path.Combine(dir, "CADdirekt_BRAND_Manual.pdf");
        // Mono starts a file that can be executed itself, so the manual here records that it was started.
        File.WriteAllText(manual, "#!/bin/sh\necho \"$0\" > " + opened + "\n");
        System.Diagnostics.Process.Start("chmod", "+x " + manual).WaitForExit();
        try
        {
            Registry.LocalMachine.CreateSubKey(Uninstall + "\\Kalkyl").SetValue("DisplayName", "Kalkylprogram");
            Registry.LocalMachine.CreateSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
            using (DialogAnswer answer = new DialogAnswer(f => { f.Close(); return true; }))
            {
                Assert.Equal(0, Host.Call("Command1"));
                Assert.Contains("Acrobat Reader för att läsa manualen till IxdeRo BRAND", answer.Seen.Single());
            }
            Assert.False(File.Exists(opened));

            Registry.LocalMachine.CreateSubKey(Uninstall + "\\Reader").SetValue("DisplayName", "Adobe Acrobat Reader DC");
            Host.Call("Command1");
            for (int i = 0; i < 50 && !File.Exists(opened); i++)
                System.Threading.Thread.Sleep(100);
            Assert.Equal(manual, File.ReadAllText(opened).Trim());
        }
        finally
        {
            Registry.LocalMachine.DeleteSubKeyTree(Uninstall + "\\Reader", false);
            Registry.LocalMachine.DeleteSubKeyTree(Uninstall + "\\Kalkyl", false);
        }
    }
}

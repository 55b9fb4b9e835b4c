/*
 * Exercises the iutility library against throwaway folders: each test points GblVal.AppPath at a
 * fresh directory, sometimes seeded with the shipped line config, and then checks DLLWrapper's
 * text-height, polyline-width, text-style, line-type and support-path calls. It also checks
 * message lookup, error-log rotation and decimal parsing. GblVal.AppPath, DLLWrapper's current
 * lists and the Properties log limits are static and shared between tests, so the assembly
 * attribute turns off parallel runs and each test sets AppPath before using the wrapper.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using iutility;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestDir
{
    /// <summary>
    /// The GUID suffix gives every call a new, empty directory, so files from earlier tests cannot
    /// leak in; nothing here deletes it afterwards.
    /// </summary>
    public static string Folder(string name)
    {
        string dir = Path.Combine(Path.GetTempPath(), "ixdero-" + name + "-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// Resolves against the test assembly's base directory, where the shipped config has to sit
    /// next to the built tests.
    /// </summary>
    public static string Shipped(string file)
    {
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);
    }
}

public class IutilityTests
{
    /// <summary>
    /// Copies the shipped config into a fresh folder and points AppPath there, so adds and removes
    /// change only the copy and later DLLWrapper calls read that copy.
    /// </summary>
    string UseLineConfig()
    {
        string dir = TestDir.Folder("lt");
        File.Copy(TestDir.Shipped("IxdeRoBRANDLTLine.config"), Path.Combine(dir, "IxdeRoBRANDLTLine.config"));
        GblVal.AppPath = dir;
        return dir;
    }

    [Fact]
    public void CustomTextHeightsAreAddedUpdatedAndRemoved()
    {
        UseLineConfig();
        // The shipped config yields seven heights, which is the baseline the later counts are
        // measured against.
        Assert.Equal(7, DLLWrapper.GetTextHeightList().Keys.Length);

        DLLWrapper.AddTextHeight("Texthöjd 2,7 mm", "2.7");
        DLLWrapper.AddTextHeight("Texthöjd 3,0 mm", "3,0");
        DLLWrapper.AddTextHeight("Redigera / tabort", "9");
        DataMap heights = DLLWrapper.GetTextHeightList();
        // Only one of the three adds raises the count, from 7 to 8; the "3,0" and "Redigera /
        // tabort" calls leave the key count unchanged.
        Assert.Equal(8, heights.Keys.Length);
        Assert.Equal("2.7", heights.GetStrParam("Texthöjd 2,7 mm"));
        Assert.True(DLLWrapper.currentHeightList.Single(h => h.DisplayMember == "Texthöjd 2,7 mm").IsCustom);

        Assert.True(DLLWrapper.UpdateTextHeight("Texthöjd 2,7 mm", "4.2"));
        heights = DLLWrapper.GetTextHeightList();
        // The key is rebuilt from the new value: "4.2" gives "Texthöjd 4,2 mm" with a comma, and
        // the old key disappears.
        Assert.Equal("4.2", heights.GetStrParam("Texthöjd 4,2 mm"));
        Assert.DoesNotContain("Texthöjd 2,7 mm", heights.Keys);

        Assert.True(DLLWrapper.RemoveTextHeight("Texthöjd 4,2 mm"));
        Assert.Equal(7, DLLWrapper.GetTextHeightList().Keys.Length);
    }

    [Fact]
    public void MissingOrUnreadableLineConfigGivesBuiltInDefaults()
    {
        // An empty folder has no config, so the built-in defaults apply: seven heights and 29
        // polyline widths.
        GblVal.AppPath = TestDir.Folder("none");
        Assert.Equal("2.5", DLLWrapper.GetTextHeightList().GetStrParam("Texthöjd 2,5 mm"));
        Assert.Equal(7, DLLWrapper.currentHeightList.Count);
        Assert.Equal(29, DLLWrapper.GetPlineWList().Count);

        // A truncated XML file is treated like a missing one: the defaults still come back and
        // removal reports false.
        File.WriteAllText(Path.Combine(GblVal.AppPath, "IxdeRoBRANDLTLine.config"), "<configuration><TextHeights>");
        Assert.Equal(7, DLLWrapper.GetTextHeightList().Keys.Length);
        Assert.False(DLLWrapper.RemoveTextHeight("Texthöjd 2,5 mm"));
    }

    [Fact]
    public void CustomPlineWidthsAreAddedUpdatedAndRemovedById()
    {
        UseLineConfig();
        DLLWrapper.AddPlineW("0.35");
        DLLWrapper.AddPlineW("Redigera / tabort");
        PlineWItem custom = DLLWrapper.GetPlineWList().Single(p => p.IsCustom);
        Assert.Equal("0.35", custom.ValueMember);
        Assert.Equal(30, DLLWrapper.currentPlineWList.Count);

        // The upper-cased Id still matches, so Ids are compared without regard to case.
        Assert.True(DLLWrapper.UpdatePlineW(custom.Id.ToUpper(), "0.45"));
        Assert.Equal("0.45", DLLWrapper.GetPlineWList().Single(p => p.IsCustom).ValueMember);

        Assert.True(DLLWrapper.RemovePlineW(custom.Id, null));
        Assert.DoesNotContain(DLLWrapper.GetPlineWList(), p => p.IsCustom);
        Assert.Equal(29, DLLWrapper.currentPlineWList.Count);
    }

    [Fact]
    public void TextStylesArialIsocpAndIsocp2AreAddedOnce()
    {
        // A new Database gives a known starting point, and GetTextStyleList is called twice so the
        // second result proves Arial, Isocp and Isocp2 were not added a second time.
        HostApplicationServices.WorkingDatabase = new Database();
        DLLWrapper.GetTextStyleList();
        var styles = DLLWrapper.GetTextStyleList();
        Assert.Equal(new[] { "Standard", "Annotative", "Arial", "Isocp", "Isocp2" }, styles);
        Assert.Contains("Continuous", DLLWrapper.GetLineTypeList());
    }

    [Fact]
    public void AddSupportPathAddsTheFolderOnce()
    {
        GblVal.AppPath = TestDir.Folder("support");
        Assert.True(DLLWrapper.AddSupportPath());
        Assert.True(DLLWrapper.AddSupportPath());
        // Reads the support path through the application preferences; splitting on ';' lets
        // Assert.Single prove the folder appears once after two calls.
        var files = ((Autodesk.AutoCAD.ApplicationServices.AcadApplicationObject)Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication).Preferences.Files;
        Assert.Single(files.SupportPath.Split(';'), p => p == GblVal.AppPath);
    }

    [Fact]
    public void MessagesAndLoggerWriteTheErrorLogAndRotateIt()
    {
        GblVal.AppPath = TestDir.Folder("log");
        string messages = Path.Combine(GblVal.AppPath, "messages.xml");
        // The file includes an XML comment and a nested form element, and %FIL% is the placeholder
        // that Get replaces with its extra argument.
        File.WriteAllText(messages, "<messages><!-- x --><form><FORMCE001>Ett fel uppstod</FORMCE001><FORMCE002>Filen %FIL% saknas</FORMCE002></form></messages>");
        Messages.Load(messages);
        Assert.Equal("Ett fel uppstod", Messages.Get("FORMCE001"));
        Assert.Equal("Filen a.txt saknas", Messages.Get("FORMCE002", "a.txt"));

        // A limit of 10 is exceeded by every entry, so each write rotates; with three files kept,
        // Error.log, Error.log_1 and Error.log_2 exist.
        Properties.LOG_MAX_FILE_SIZE = 10;
        Properties.LOG_MAX_FILES = 3;
        string log = Path.Combine(GblVal.AppPath, "Error.log");
        LogMsg.Log(new CustomException("FORMCE002", "b.txt"));
        Assert.Contains("Filen b.txt saknas", File.ReadAllText(log));
        // This call produces two entries, "Ett fel uppstod" and "andra", and each rotation shifts
        // Error.log to _1 and _1 to _2.
        LogMsg.Log(new InvalidOperationException("andra"));
        Assert.Contains("Filen b.txt saknas", File.ReadAllText(log + "_2"));
        Assert.Equal("Ett fel uppstod" + Environment.NewLine, File.ReadAllText(log + "_1"));
        Assert.Contains("andra", File.ReadAllText(log));
        // A third rotation drops the old _2 holding b.txt: _1 moves to _2, Error.log moves to _1,
        // and "tredje" starts a new Error.log.
        new Logger("Sida", "Admin").ErrorLog("tredje");
        Assert.Equal("Ett fel uppstod" + Environment.NewLine, File.ReadAllText(log + "_2"));
        Assert.Contains("andra", File.ReadAllText(log + "_1"));
        Assert.Equal("tredje" + Environment.NewLine, File.ReadAllText(log));
    }

    [Fact]
    public void ConvertToDoubleQAcceptsBothDecimalMarks()
    {
        // Culture is thread-wide, so it is saved here and restored in finally to keep other tests
        // from parsing under sv-SE.
        var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
        try
        {
            foreach (string name in new[] { "sv-SE", "en-US" })
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(name);
                // Both marks must give 2.7 under a comma culture (sv-SE) and a dot culture
                // (en-US).
                Assert.Equal(2.7, GblVal.ConvertToDoubleQ("2.7"));
                Assert.Equal(2.7, GblVal.ConvertToDoubleQ("2,7"));
            }
        }
        finally
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}

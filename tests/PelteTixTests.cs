/*
 * Drives the PelteTix licence-transfer forms under Mono inside a real WinForms message loop, with
 * each test working in its own temporary working directory. Fake install files are built with
 * /bin/sh scripts, frmLicTransferOption runs with one radio button clicked once it is shown, and a
 * timer plays the user by recording and closing each visible dialog. Assertions then check the
 * recorded texts, or a file written by a fake setup script. Dispose restores the working directory
 * and deletes the temp folder and the /Programdata tree.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using PelteTix;
using Xunit;

public class PelteTixTests : IDisposable
{
    // Under Mono the setup's existence is checked on one file name in the working folder
    // (C:\Programdata\...), brandui.dll in the folders C:/Programdata/... below it, and the
    // setup is started from /Programdata/...
    const string SetupName = @"'C:\Programdata\IxdeRo_Installation\IxdeRo_BRAND_Setup.exe'";
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own directory.
    /// </summary>
    readonly string dir = Path.Combine(Path.GetTempPath(), "peltetix-" + Guid.NewGuid().ToString("N"));
    readonly string oldDir = Environment.CurrentDirectory;
    /// <summary>
    /// Collects dialog texts in the order the timer closed them.
    /// </summary>
    readonly List<string> seen = new List<string>();

    public PelteTixTests()
    {
        Directory.CreateDirectory(dir);
        Environment.CurrentDirectory = dir;
    }

    public void Dispose()
    {
        Environment.CurrentDirectory = oldDir;
        // rmdir with stderr discarded removes /Programdata only when it is empty.
        Sh("rm -rf '" + dir + "' /Programdata/IxdeRo_Installation; rmdir /Programdata 2>/dev/null");
    }

    /// <summary>
    /// Running a script file allows several lines and shell quoting; WaitForExit makes the files
    /// exist before the test continues.
    /// </summary>
    static void Sh(string script)
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, script);
        Process.Start(new ProcessStartInfo("/bin/sh", file) { UseShellExecute = false }).WaitForExit();
        File.Delete(file);
    }

    System.Windows.Forms.Timer User()
    {
        // At 200 ms a tick, 100 ticks is about 20 seconds before "timeout" is recorded and the
        // loop exits.
        var timer = new System.Windows.Forms.Timer { Interval = 200 };
        int ticks = 0;
        timer.Tick += (s, e) =>
        {
            if (++ticks == 100) { seen.Add("timeout"); Application.Exit(); }
            // ToList takes a snapshot because closing forms changes OpenForms; the option form is
            // skipped so it stays open.
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !(f is frmLicTransferOption)).ToList())
            {
                // Uses the private msgbox_text field where the form has one, and the window title
                // otherwise.
                var text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                seen.Add(text != null ? (string)text.GetValue(f) : f.Text);
                f.Close();
            }
        };
        timer.Start();
        return timer;
    }

    void RunOption(Func<frmLicTransferOption, RadioButton> choice)
    {
        var frm = new frmLicTransferOption();
        // Clicking after Shown runs the handler inside Application.Run, where the timer can close
        // the dialogs it opens.
        frm.Shown += (s, e) => choice(frm).PerformClick();
        using (User()) Application.Run(frm);
    }

    [Theory]
    [InlineData("IxdeRo_BRAND_Setup.exe", "")]
    [InlineData("brandui.dll", "touch " + SetupName)]
    public void MissingSetupIsAskedForAndCancelEndsTheProgram(string missing, string files)
    {
        // The first case creates nothing; the second creates the setup under its Windows-style
        // name, so brandui.dll is what is missing.
        Sh(files);
        RunOption(o => o.radiothisComputer);
        Assert.Equal(2, seen.Count);
        Assert.Contains(missing, seen[0]);
        Assert.Equal("Open IxdeRo BRAND Setup", seen[1]);
    }

    [Fact]
    public void SetupBesideBranduiIsStarted()
    {
        // The fake setup is a script that touches "started" in the working directory when
        // launched.
        Sh("mkdir -p C:/Programdata/IxdeRo_Installation /Programdata/IxdeRo_Installation\n" +
           "touch " + SetupName + " C:/Programdata/IxdeRo_Installation/brandui.dll\n" +
           "printf '#!/bin/sh\\ntouch started\\n' > /Programdata/IxdeRo_Installation/IxdeRo_BRAND_Setup.exe\n" +
           "chmod +x /Programdata/IxdeRo_Installation/IxdeRo_BRAND_Setup.exe\n");
        RunOption(o => o.radiothisComputer);
        Assert.Empty(seen);
        // The setup runs as a separate process, so the test polls for up to 50 × 100 ms = 5
        // seconds.
        for (int i = 0; i < 50 && !File.Exists(Path.Combine(dir, "started")); i++) Thread.Sleep(100);
        Assert.True(File.Exists(Path.Combine(dir, "started")));
    }

    [Fact]
    public void UnregisteredLicenceIsNotTransferredFromEitherStart()
    {
        // The timer closes the dialog that the frmLicTransfer constructor shows, and Exit is then
        // expected to be true.
        using (User()) Assert.True(new frmLicTransfer().Exit);
        RunOption(o => o.radioOtherComputer);
        Assert.Equal(2, seen.Count);
        Assert.All(seen, m => Assert.Contains("utvärderingsläge", m));
    }
}

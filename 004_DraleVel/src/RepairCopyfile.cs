/*
 * Repairs an install by copying the add-on's files into each product folder of Vars.acadList and
 * running Regfun.doInstall after each product's files. It then refreshes the print-style files and
 * reports progress to WPF controls through their dispatcher. It returns true on success; an
 * exception is logged and gives false, and files copied before it stay in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using DraleVel.Class;

namespace DraleVel
{
    /// <summary>
    /// Repair: copies the add-on's files from the install folder into each CAD product of Vars.acadList,
    /// patches the product's profiles and copies the print styles Regfun records.
    /// </summary>
    public class RepairCopyfile
    {
        public virtual string[] Files
        {
            get
            {
                return CommonFiles.Concat(new string[] { "IxdeRoBRAND_acad.lsp", "IxdeRoBRAND32.zrx", "IxdeRoBRAND64.arx", "IxdeRoBRAND32.dll",
                    "Interop.ZWCAD.dll", "ManagedWrapper.dll", "IxdeRo_BRAND_manual.pdf" }).ToArray();
            }
        }

        /// <summary>
        /// Built once, when the class is first used, from Vars.vvsfilename as it is at that moment.
        /// It holds 15 names, so Files gives 22 here and 24 in RepairCopyfileLT.
        /// </summary>
        protected static readonly string[] CommonFiles = { "brandui.exe", "brandui.exe.config", "iutility.dll", "DotRas.dll", "RoundButton.dll",
            "PelteTix.exe", "IxdeRoRegisterBRAND.exe", "startup.scr", "startupnomnuload.scr", Vars.vvsfilename + ".chm",
            Vars.vvsfilename + ".mnc", Vars.vvsfilename + ".mns", Vars.vvsfilename + ".mnr", Vars.vvsfilename + ".cui", Vars.vvsfilename + ".cuix" };

        public bool copy(ProgressBar progressbar, Label progresslbl, Dispatcher dispatcher)
        {
            try
            {
                Regfun regfun = new Regfun();
                string[] files = Files;
                int total = Vars.acadList.Count * files.Length;
                int done = 0;
                // Each entry is cast to string[]: [0] is the product name shown in progress, [1]
                // the destination folder and [2] the registry key. Both [1] and [2] go to
                // doInstall.
                foreach (string[] product in Vars.acadList)
                {
                    foreach (string name in files)
                    {
                        FileInfo source = new FileInfo(Path.Combine(Vars.IxdeRopath, name));
                        if (source.Exists)
                            source.CopyTo(Path.Combine(product[1], name), true);
                        done++;
                        // Missing source files are skipped but still counted, so the bar ends at
                        // 100. With 2 products and 22 files the total is 44, and each file adds
                        // about 2.3.
                        Report(progressbar, progresslbl, dispatcher, done * 100.0 / total, "Kopierar " + name);
                    }
                    Report(progressbar, progresslbl, dispatcher, done * 100.0 / total, "Uppdaterar profiler för " + product[0]);
                    regfun.doInstall(product[1], product[2]);
                }
                // Each entry is a destination file path, and its source is the file of the same
                // name in the install folder. A null list is skipped.
                foreach (string dest in Vars.PrintStyleFolder ?? new List<string>())
                {
                    FileInfo source = new FileInfo(Path.Combine(Vars.IxdeRopath, Path.GetFileName(dest)));
                    if (source.Exists)
                        source.CopyTo(dest, true);
                }
                Report(progressbar, progresslbl, dispatcher, 100, string.Empty);
                return true;
            }
            catch (Exception ex)
            {
                LogBL.WriteLog("Repair " + ex.Message + " " + ex.StackTrace);
                return false;
            }
        }

        private static void Report(ProgressBar progressbar, Label progresslbl, Dispatcher dispatcher, double value, string text)
        {
            // BeginInvoke queues the update on the controls' thread without waiting, so copy can
            // run on a worker thread, and the last updates may appear after it returns.
            dispatcher.BeginInvoke(new Action(() =>
            {
                progressbar.Value = value;
                progresslbl.Content = text;
            }));
        }
    }
}

// Stand-in for the CAD program: loads brandui.exe, calls one exported entry point by name, runs the message loop while a form it left open stays, then prints the host's variables.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

static class HostExample
{
    [DllImport("libcadhost.so")]
    static extern void cadhost_dump();

    [STAThread]
    static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("cadhost.exe Command1|ValidateLicense|RegisterProductStartMenu|RegisterProduct|SetDefaultSettings|RunUI [maintindex brand klass]");
            return 2;
        }
        Assembly brandui = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "brandui.exe"));
        MethodInfo entry = brandui.GetType("brandui.Exports").GetMethod(args[0], BindingFlags.Public | BindingFlags.Static);
        object[] parameters = null;
        if (entry.GetParameters().Length == 3)
            parameters = new object[] { Convert.ToInt32(args[1]), args[2], args[3] };
        object result = entry.Invoke(null, parameters);
        // The CAD program keeps its message loop running, so a modeless dialog stays until closed.
        while (Application.OpenForms.Count > 0)
            Application.Run(Application.OpenForms[0]);
        Console.WriteLine(args[0] + " returned " + (result ?? "nothing"));
        cadhost_dump();
        return 0;
    }
}

/*
 * Declares the common open and save file dialogs from Comdlg32.dll, each passing an OpenFileName
 * structure both in and out.
 */
using System.Runtime.InteropServices;

public class LibWrap
{
    [DllImport("Comdlg32.dll", CharSet = CharSet.Auto)]
    public static extern bool GetOpenFileName([In, Out] OpenFileName ofn);

    [DllImport("Comdlg32.dll", CharSet = CharSet.Auto)]
    public static extern bool GetSaveFileName([In, Out] OpenFileName ofn);
}

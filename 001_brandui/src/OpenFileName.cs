/*
 * Field order and types follow the native dialog structure and must not change, because sequential
 * layout marshals fields in declaration order; CharSet.Auto matches the string width used by the
 * LibWrap imports.
 */
using System;
using System.Runtime.InteropServices;

// Wraps the C OPENFILENAME structure
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public class OpenFileName
{
    /// <summary>
    /// The dialog functions expect the marshaled size of this class here, for example
    /// Marshal.SizeOf of the instance; it starts at 0.
    /// </summary>
    public int structSize = 0;
    public IntPtr dlgOwner = IntPtr.Zero;
    public IntPtr instance = IntPtr.Zero;
    public String filter = null;
    public String customFilter = null;
    public int maxCustFilter = 0;
    public int filterIndex = 0;
    public String file = null;
    /// <summary>
    /// Size in characters of the buffer behind file, which receives the chosen path.
    /// </summary>
    public int maxFile = 0;
    public String fileTitle = null;
    public int maxFileTitle = 0;
    public String initialDir = null;
    public String title = null;
    public int flags = 0;
    public short fileOffset = 0;
    public short fileExtension = 0;
    public String defExt = null;
    public IntPtr custData = IntPtr.Zero;
    public IntPtr hook = IntPtr.Zero;
    public String templateName = null;
    public IntPtr reservedPtr = IntPtr.Zero;
    public int reservedInt = 0;
    public int flagsEx = 0;
}

// Stand-in for the attribute that marks brandui's exported entry points; it only marks them, no entry point is exported by it.
namespace System.Runtime.InteropServices
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class DllExportAttribute : Attribute
    {
        public CallingConvention CallingConvention { get; set; }
        public string ExportName { get; set; }
    }
}

/*
 * Exposes the BrandUIClass entry points as native stdcall exports for an unmanaged host, each
 * forwarding straight to the matching static method.
 */
using System.Runtime.InteropServices;

namespace brandui
{
    class Exports
    {
        /// <summary>
        /// Always returns 0, ignoring what BrandUIClass.Command1 returns.
        /// </summary>
        [DllExport(CallingConvention = CallingConvention.StdCall)]
        public static int Command1()
        {
            BrandUIClass.Command1();
            return 0;
        }
        [DllExport(CallingConvention = CallingConvention.StdCall)]
        public static int ValidateLicense()
        {
            // Hands the 0 or 1 validation result to the native caller unchanged.
            return BrandUIClass.ValidateLicense();
        }
        [DllExport(CallingConvention = CallingConvention.StdCall)]
        public static void RegisterProductStartMenu()
        {
            BrandUIClass.RegisterProductStartMenu();
        }
        [DllExport(CallingConvention = CallingConvention.StdCall)]
        public static void RegisterProduct()
        {
            BrandUIClass.RegisterProduct();
        }
        [DllExport(CallingConvention = CallingConvention.StdCall)]
        public static void SetDefaultSettings()
        {
            BrandUIClass.SetDefaultSettings();
        }
        [DllExport(CallingConvention = CallingConvention.StdCall)]
        public static void RunUI(int maintindex, string brand, string klass)
        {
            BrandUIClass.RunUI( maintindex,  brand,  klass);
        }
    }
}

using System.Linq;

namespace DraleVel
{
    /// <summary>
    /// Repair for AutoCAD LT: the LT module and menus in place of the full CAD modules.
    /// </summary>
    public class RepairCopyfileLT : RepairCopyfile
    {
        public override string[] Files
        {
            get
            {
                return CommonFiles.Concat(new string[] { "IxdeRoBRANDLT.dbx", "IxdeRoBRANDLTx64.dbx", "IxdeRoBRANDLT.exe", "WPFControlsBRANDLT.dll",
                    "IxdeRoBRANDLT.mnu", "IxdeRoBRANDLT.mnr", "IxdeRoBRANDLT.cuix", "IxdeRoBRANDLT.ico", "IxdeRo_BRAND_LT_manual.pdf" }).ToArray();
            }
        }
    }
}

/*
 * Operation mode; frmMain sets Vars.InstallMode to one before each Regfun call.
 */
namespace DraleVel
{
    public enum InstallMode
    {
        Install,
        Repair,
        UnInstall
    }
}

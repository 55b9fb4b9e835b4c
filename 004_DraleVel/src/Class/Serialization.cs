namespace DraleVel.Class
{
    /// <summary>
    /// Reads and writes the .sys file into brandui.GblVal.IxdeRoReg, as RegisterBL does.
    /// </summary>
    public class Serialization : brandui.RegisterBL
    {
    }
}

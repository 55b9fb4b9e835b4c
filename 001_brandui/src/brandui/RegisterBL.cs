namespace brandui
{
    /// <summary>
    /// Reads the .sys file into GblVal.IxdeRoReg and writes a registration back to it.
    /// </summary>
    public class RegisterBL
    {
        public void DeSerialise1(string sysfile)
        {
            GblVal.IxdeRoReg = GblVal.DeserialiseObject<IxdeRoRegistry>(sysfile);
        }

        public void DeSerialise(string sysfile)
        {
            DeSerialise1(sysfile);
        }

        public void Serialise(string sysfile, IxdeRoRegistry reg)
        {
            GblVal.SerialiseObject<IxdeRoRegistry>(reg, sysfile);
        }
    }
}

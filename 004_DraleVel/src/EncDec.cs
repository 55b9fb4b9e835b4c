namespace DraleVel
{
    /// <summary>
    /// The date and serial encoding that brandui uses, with the key given.
    /// </summary>
    public static class EncDec
    {
        public static string Encrypt(string plain, string password)
        {
            return brandui.GblVal.Encrypt(plain, password);
        }

        public static string Decrypt(string cipher, string password)
        {
            return brandui.GblVal.Dycrypt(cipher, password);
        }
    }
}

/*
 * Keeps the current user's SerialKey registry value in a file and reads it back. WriteBinary
 * passes the value through brandui.GblVal.Encrypt and writes the result with BinaryWriter.
 * ReadBinary returns the length-prefixed string that BinaryReader.ReadString finds at the start of
 * the file, unchanged. The two methods share no state, only the file layout.
 */
using System;
using System.IO;

namespace DraleVel
{
    /*
     * Binary file read and write for registration file
     */
    public class BinaryReadWriteClass
    {



        public void WriteBinary(string cdefilename)
        {
            try
            {
               Microsoft.Win32.RegistryKey objRegistryKey = Microsoft.Win32.Registry.CurrentUser;
                objRegistryKey = objRegistryKey.CreateSubKey(Vars.HKEY_CURRENT_USER_SETTINGS);
                string value = string.Empty;
                // A missing SerialKey leaves value empty, and that empty value is still passed to
                // Encrypt and written.
                if (objRegistryKey.GetValue("SerialKey") != null)
                {
                    value = (String)objRegistryKey.GetValue("SerialKey");
                }
                string FileToWriteTo = cdefilename;
                System.Text.Encoding o = System.Text.Encoding.ASCII;
                    // FileMode.Create truncates any existing file, so each call leaves only this
                    // one write in it.
                    using (BinaryWriter writer = new BinaryWriter(File.Open(FileToWriteTo, FileMode.Create)))
                    {
                        writer.Write( brandui.GblVal.Encrypt(value));
                    }
                Console.WriteLine("Data Written!");
                Console.WriteLine();
            }
            catch (IOException e)
            {
                Console.WriteLine("Error: {0}", e.Message);
            }
        }

        /*Read Read from out binary file*/

        public string ReadBinary(string filename)
        {
            string decryptedkey = string.Empty;
            Console.WriteLine("Binary Reader");
            string FileToReadFrom = filename;
            if (File.Exists(FileToReadFrom))
            {

                using (BinaryReader reader = new BinaryReader(File.Open(FileToReadFrom, FileMode.Open)))
                {

                    // A length prefix longer than the bytes left raises EndOfStreamException,
                    // which is an IOException, so it is logged and the empty string is returned.
                    try
                    {
                        Byte[] author = new Byte[4];
                        // Reading up to four bytes only checks that the file is not empty. The
                        // seek back to 0 is needed because ReadString must start at the length
                        // prefix. A file holding 0x03 'A' 'B' 'C' returns "ABC".
                        int authorRead = reader.Read(author, 0, 4);
                        if (authorRead != 0)
                        {
                            reader.BaseStream.Seek(0, SeekOrigin.Begin);
                            var s = reader.ReadString();
                            return decryptedkey = s;
                        }
                    }
                    catch (IOException e)
                    {
                        Console.WriteLine("Error: {0}", e.Message);
                    }

                }
            }
            return decryptedkey;
        }

    }
}

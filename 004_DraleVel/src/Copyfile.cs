using System.IO;
using System.Reflection;

namespace DraleVel
{
    public class Copyfile
    {
        /// <summary>
        /// Writes the embedded resource to destPath, replacing any file there.
        /// </summary>
        public void readResDest(string resourceName, string destPath, Assembly asm)
        {
            using (Stream res = asm.GetManifestResourceStream(resourceName))
            using (FileStream dest = new FileStream(destPath, FileMode.Create))
            {
                res.CopyTo(dest);
            }
        }
    }
}

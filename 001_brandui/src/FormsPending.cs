// Placeholder until the dialogs land; delete this file when frmMain, SecureApp.Form1 and FrmDateInterrupt exist.
using System.Windows.Forms;
namespace brandui
{
    public class frmMain : Form { }
    public class FrmDateInterrupt : Form { }
}
namespace SecureApp
{
    public class Form1 : Form { public Form1(string password, string regPath) { } }
}

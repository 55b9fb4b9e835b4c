/*
 * An empty WPF user control with no members or content of its own.
 */
using System.Windows.Controls;

namespace DraleVel
{
    public class UI_UnInstallProgress : UserControl
    {
    }
}

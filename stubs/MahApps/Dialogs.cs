// Stand-in for MahApps.Metro's dialog namespace (MahApps.Metro.Controls.Dialogs): imported by the program, nothing in it is called.
namespace MahApps.Metro.Controls.Dialogs
{
    /// <summary>
    /// Only gives the namespace a type, so that the program's "using MahApps.Metro.Controls.Dialogs" compiles.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}

using System.Windows;
using LorbeRel.DiagnosticsTool.ViewModels;

namespace LorbeRel.DiagnosticsTool.Views
{
    /// <summary>
    /// Interaction logic for ShellView.xaml
    /// </summary>
    public partial class ShellView
    {
    }
}

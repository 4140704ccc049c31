/*
 * Loads the diagnostics view's markup; the code-behind does nothing beyond initializing its
 * components.
 */
using System.Windows.Controls;
using LorbeRel.DiagnosticsTool.Views.Templates;

namespace LorbeRel.DiagnosticsTool.Views
{
    /// <summary>
    /// Interaction logic for DiagnosticsView.xaml
    /// </summary>
    public partial class DiagnosticsView : UserControl
    {
        public DiagnosticsView()
        {
            InitializeComponent();
        }
    }
}

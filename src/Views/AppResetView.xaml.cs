/*
 * Loads the app reset view's markup and holds no logic of its own.
 */
using System.Windows.Controls;

namespace LorbeRel.DiagnosticsTool.Views
{
    /// <summary>
    /// Interaction logic for AppResetView.xaml
    /// </summary>
    public partial class AppResetView : UserControl
    {
        public AppResetView()
        {
            InitializeComponent();
        }
    }
}

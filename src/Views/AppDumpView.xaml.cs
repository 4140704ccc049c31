/*
 * Loads the app dump view's markup and holds no logic of its own.
 */
using System.Windows.Controls;

namespace LorbeRel.DiagnosticsTool.Views
{
    /// <summary>
    /// Interaction logic for AppDumpView.xaml
    /// </summary>
    public partial class AppDumpView : UserControl
    {
        public AppDumpView()
        {
            InitializeComponent();
        }
    }
}

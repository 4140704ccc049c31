/*
 * Loads the service dump view's markup and holds no logic of its own.
 */
using System.Windows.Controls;

namespace LorbeRel.DiagnosticsTool.Views
{
    /// <summary>
    /// Interaction logic for ServiceDumpView.xaml
    /// </summary>
    public partial class ServiceDumpView : UserControl
    {
        public ServiceDumpView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Loads the network flush view's markup and holds no logic of its own.
 */
using System.Windows.Controls;

namespace LorbeRel.DiagnosticsTool.Views
{
    /// <summary>
    /// Interaction logic for NetworkFlushView.xaml
    /// </summary>
    public partial class NetworkFlushView : UserControl
    {
        public NetworkFlushView()
        {
            InitializeComponent();
        }
    }
}

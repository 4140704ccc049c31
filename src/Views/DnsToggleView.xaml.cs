/*
 * Loads the DNS toggle view's markup and holds no logic of its own.
 */
using System.Windows.Controls;

namespace LorbeRel.DiagnosticsTool.Views
{
    /// <summary>
    /// Interaction logic for DnsToggleView.xaml
    /// </summary>
    public partial class DnsToggleView : UserControl
    {
        public DnsToggleView()
        {
            InitializeComponent();
        }
    }
}

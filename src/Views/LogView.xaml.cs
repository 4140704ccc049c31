/*
 * Shows the log list and keeps the newest entry visible by watching the list's item collection and
 * scrolling to each added item.
 */
using System.Collections.Specialized;
using System.Windows.Controls;

namespace LorbeRel.DiagnosticsTool.Views
{

    /// <summary>
    /// Interaction logic for LogView.xaml
    /// </summary>
    public partial class LogView : UserControl
    {
        public LogView()
        {
            InitializeComponent();
            ((INotifyCollectionChanged)LogsList.Items).CollectionChanged += OnLogsChanged;
        }

        private void OnLogsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Clearing the list raises a Reset event with no new items, so only additions scroll
            // the view.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count > 0)
            {
                LogsList.ScrollIntoView(e.NewItems[0]);
            }
        }
    }
}

using Caliburn.Micro;

namespace LorbeRel.DiagnosticsTool.UI
{
    /// <summary>
    /// Shows the ticket number that the help desk gave the sent report.
    /// </summary>
    public class ReportSentPopupViewModel : Screen
    {
        public int TicketNumber { get; set; }

        public void Close() => TryCloseAsync();
    }
}

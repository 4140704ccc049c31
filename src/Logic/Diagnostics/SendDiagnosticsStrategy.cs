using System.Threading;
using System.Threading.Tasks;
using Liberation.Diagnostics.Core;
using Liberation.HelpDesk;

namespace LorbeRel.DiagnosticsTool.Logic.Diagnostics
{
    public class SendDiagnosticsStrategy
    {
        private readonly LorbeRelDiagnostics _diagnostics;
        private readonly IHelpDeskClient _helpDeskClient;

        public SendDiagnosticsStrategy(LorbeRelDiagnostics diagnostics, IHelpDeskClient helpDeskClient)
        {
            _diagnostics = diagnostics;
            _helpDeskClient = helpDeskClient;
        }

        /// <summary>
        /// Builds the report, sends it to the help desk and returns the ticket number.
        /// </summary>
        public Task<int> Execute(DiagnosticsSettings settings, CancellationToken token) =>
            _helpDeskClient.SendReportAsync(_diagnostics.CreateReport(settings, token), token);
    }
}

/*
 * Immutable broadcast telling handlers a task started (true) or finished (false).
 */
namespace LorbeRel.DiagnosticsTool.ViewModels
{
    public class AppBusyMessage
    {
        public AppBusyMessage(bool isBusy)
        {
            IsBusy = isBusy;
        }

        public bool IsBusy { get; }
    }
}

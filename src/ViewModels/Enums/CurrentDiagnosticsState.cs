/*
 * The four states a diagnostics operation can be in, from not run to complete or failed.
 */
namespace LorbeRel.DiagnosticsTool.ViewModels.Enums
{
    public enum CurrentDiagnosticsState
    {
        NotExecuted,
        Executing,
        Complete,
        Failed
    }
}

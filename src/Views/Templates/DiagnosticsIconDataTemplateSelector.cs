/*
 * Picks the icon template for a CurrentDiagnosticsState value from three templates that the markup
 * sets on its properties.
 */
using System.Windows;
using System.Windows.Controls;
using LorbeRel.DiagnosticsTool.ViewModels.Enums;

namespace LorbeRel.DiagnosticsTool.Views.Templates
{
    public class DiagnosticsIconDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Executing { get; set; }

        public DataTemplate Complete { get; set; }

        public DataTemplate Failed { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Non-state items and any unlisted state, such as NotExecuted, return null, so no
            // template is chosen for them.
            return item is not CurrentDiagnosticsState diagnosticsState ? null : diagnosticsState switch
            {
                CurrentDiagnosticsState.Executing => Executing,
                CurrentDiagnosticsState.Complete => Complete,
                CurrentDiagnosticsState.Failed => Failed,
                _ => null
            };
        }
    }
}

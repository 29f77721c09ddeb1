/*
 * Gives an SLSC module a configuration pane holding only the status button content;
 * SlscSystemDiagramServiceBuilder registers it for SlscModuleKind.
 */
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.MetaDiagram.Design;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Design;
using NationalInstruments.SystemDiagram.Design;

namespace NationalInstruments.Slsc.SystemDesign.SystemDiagram
{
    /// <summary>
    /// Creates command content for an SLSC module.
    /// </summary>
    public class SlscModuleCommandContentService : CommandContentService
    {
        /// <inheritdoc />
        protected override void CreateConfigurationPaneCommandContentCore(ICommandPresentationContext context, ISystemModelContent content)
        {
            // Unlike the chassis service, no groups or user comments are added, so the pane shows
            // just the status content.
            using (context.AddConfigurationPaneContent())
            {
                SystemDocumentCommands.AddStatusButtonContent(context, content);
            }
        }
    }
}

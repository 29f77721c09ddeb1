/*
 * Registers the command content services that build configuration panes: the chassis service for
 * SlscChassisKind and the module service for SlscModuleKind.
 */
using System.ComponentModel.Composition;
using NationalInstruments.MetaDiagram.Design;
using NationalInstruments.SourceModel;
using NationalInstruments.Slsc.SystemDesign.SystemModel;

namespace NationalInstruments.Slsc.SystemDesign.SystemDiagram {
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ProcessServiceBuilder("http://www.ni.com/Slsc.SystemDesign.plugin/SystemModel")]
    internal class SlscSystemDiagramServiceBuilder : IProcessServiceBuilder
    {
        /// <inheritdoc />
        public void Build(IProcessServiceBuilderHelper helper)
        {
            // Per kind
            helper.RegisterService<CommandContentService, SlscChassisKind>(new SlscChassisCommandContentService());
            // Each Build call creates fresh service instances, while the chassis commands they add
            // stay static and shared.
            helper.RegisterService<CommandContentService, SlscModuleKind>(new SlscModuleCommandContentService());
        }
    }
}

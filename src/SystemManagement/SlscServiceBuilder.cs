/*
 * Registers the resource change services for slsc chassis and module content, one per kind, when
 * the process service builder runs.
 */
using System.ComponentModel.Composition;
using NationalInstruments.Slsc.SystemDesign.SystemModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SystemApi.SystemManagement;

namespace NationalInstruments.Slsc.SystemDesign.SystemManagement
{
    [ProcessServiceBuilder("http://www.ni.com/Slsc.SystemDesign.plugin/SystemModel")]
    public class SlscServiceBuilder : IProcessServiceBuilder
    {
        public void Build(IProcessServiceBuilderHelper helper)
        {
            // Each registration uses a new service instance keyed by the kind given as type
            // argument.
            helper.RegisterSystemApiResourceChangeService<SlscChassisKind>(new SlscChassisResourceChangeService());
            helper.RegisterSystemApiResourceChangeService<SlscModuleKind>(new SlscModuleResourceChangeService());
        }
    }
}

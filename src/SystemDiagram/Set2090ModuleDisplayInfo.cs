using System.ComponentModel.Composition;
using NationalInstruments.Core;
using NationalInstruments.MetaDiagram.SourceModel;
using NationalInstruments.Slsc.SystemDesign.Resources;
using NationalInstruments.Slsc.SystemDesign.SystemModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Design;
using NationalInstruments.SystemApi.Core;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemDiagram.SourceModel;

namespace NationalInstruments.Slsc.SystemDesign.SystemDiagram
{
    /// <summary>
    /// Display info for Set2090.
    /// </summary>
    [AddMetadataToCatalog(typeof(Set2090ModuleDisplayInfo))]
    [PartMetadata("RequiredFeatureToggle", "Slsc.SystemDesign.FeatureToggle.SlscSupport")]
    [WithPaletteDisplayInfoMetadata(typeof(Set2090ModuleDisplayInfo), "Set2090",
 SmallIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
 PaletteIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
 ParentCategory = typeof(SlscModulePaletteCategory),
 Weight = 0)]
    [WithDiagramIconsMetadata(
        SearchIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
        PartsViewIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
        IconViewIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml"
    )]
    [WithContextHelpMetadata("SET-2090", "Model")]
    public class Set2090ModuleDisplayInfo :
        ICatalogMetadataAddendum<Set2090ModuleCatalogItem>
    {
    }
}

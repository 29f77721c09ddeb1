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
    /// Display info for Set1240.
    /// </summary>
    [AddMetadataToCatalog(typeof(Set1240ModuleDisplayInfo))]
    [PartMetadata("RequiredFeatureToggle", "Slsc.SystemDesign.FeatureToggle.SlscSupport")]
    [WithPaletteDisplayInfoMetadata(typeof(Set1240ModuleDisplayInfo), "Set1240",
 SmallIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
 PaletteIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
 ParentCategory = typeof(SlscModulePaletteCategory),
 Weight = 0)]
    [WithDiagramIconsMetadata(
        SearchIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
        PartsViewIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
        IconViewIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml"
    )]
    [WithContextHelpMetadata("SET-1240", "Model")]
    public class Set1240ModuleDisplayInfo :
        ICatalogMetadataAddendum<Set1240ModuleCatalogItem>
    {
    }
}

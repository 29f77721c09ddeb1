using System.ComponentModel.Composition;
using NationalInstruments.Core;
using NationalInstruments.MetaDiagram.SourceModel;
using NationalInstruments.Slsc.SystemDesign.SystemModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Design;
using NationalInstruments.SystemApi.Core;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemDiagram.SourceModel;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Slsc.SystemDesign.SystemDiagram
{
    /// <summary>
    /// Display info for Slsc12252.
    /// </summary>
    [AddMetadataToCatalog(typeof(Slsc12252ModuleDisplayInfo))]
    [PartMetadata("RequiredFeatureToggle", "Slsc.SystemDesign.FeatureToggle.SlscSupport")]
    [WithPaletteDisplayInfoMetadata(typeof(Slsc12252ModuleDisplayInfo), "Slsc12252",
 SmallIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
 PaletteIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
 ParentCategory = typeof(SlscModulePaletteCategory),
 Weight = 0)]
    [WithDiagramIconsMetadata(
        SearchIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
        PartsViewIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
        IconViewIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml"
    )]
    [WithContextHelpMetadata("SLSC-12252", "Model")]
    public class Slsc12252ModuleDisplayInfo :
        ICatalogMetadataAddendum<Slsc12252ModuleCatalogItem>
    {
    }
}

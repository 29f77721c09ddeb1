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
    /// Display info for Slsc12201.
    /// </summary>
    [AddMetadataToCatalog(typeof(Slsc12201ModuleDisplayInfo))]
    [PartMetadata("RequiredFeatureToggle", "Slsc.SystemDesign.FeatureToggle.SlscSupport")]
    [WithPaletteDisplayInfoMetadata(typeof(Slsc12201ModuleDisplayInfo), "Slsc12201",
 SmallIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
 PaletteIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
 ParentCategory = typeof(SlscDigitalIOPaletteCategory),
 Weight = 0)]
    [WithDiagramIconsMetadata(
        SearchIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
        PartsViewIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
        IconViewIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml"
    )]
    [WithContextHelpMetadata("SLSC-12201", "Model")]
    public class Slsc12201ModuleDisplayInfo :
        ICatalogMetadataAddendum<Slsc12201ModuleCatalogItem>
    {
    }
}

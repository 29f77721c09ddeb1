/*
 * Attaches palette, icon and context-help metadata to Slsc12001ChassisCatalogItem through
 * attributes alone. The class body is empty because the catalog reads everything it needs from the
 * attribute metadata on this addendum type. The part is composed only when the Slsc support
 * feature toggle is on.
 */
using System.ComponentModel.Composition;
using NationalInstruments.MetaDiagram.SourceModel;
using NationalInstruments.Slsc.SystemDesign.SystemModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemDiagram.SourceModel;

namespace NationalInstruments.Slsc.SystemDesign.SystemDiagram
{
    /// <summary>
    /// The palette entry sits under SlscChassisPaletteCategory with weight zero, and one icon
    /// resource serves the palette, small, search, parts-view and icon-view images.
    /// </summary>
    [AddMetadataToCatalog(typeof(Slsc12001ChassisDisplayInfo))]
    [PartMetadata(
        "RequiredFeatureToggle",
        "Slsc.SystemDesign.FeatureToggle.SlscSupport")]
    [WithPaletteDisplayInfoMetadata(typeof(Slsc12001ChassisDisplayInfo),
        "Slsc12001",
        ParentCategory = typeof(SlscChassisPaletteCategory),
        PaletteIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
        SmallIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
        Weight = 0.0)]
    [WithDiagramIconsMetadata(
        SearchIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
        PartsViewIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml",
        IconViewIconPath = "pack://application:,,,/NationalInstruments.SystemDesigner;component/SystemDiagram/Design/Images/Diagram/PlaceholderVector_96.xml")]
    [WithContextHelpMetadata("SLSC-12001", "Model")]
    public class Slsc12001ChassisDisplayInfo : ICatalogMetadataAddendum<Slsc12001ChassisCatalogItem>
    {
    }
}

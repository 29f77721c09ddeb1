/*
 * Registers the SET-1240 module as a toggle-gated catalog item with verified hardware detection,
 * its own hardware identifier and SLSC module connector metadata. Build uses the shared SLSC
 * module helper with the emulation-module display name, so the item gets an SLSC module root with
 * one module connector.
 */
using NationalInstruments.Restricted.FeatureToggles;
using NationalInstruments.Slsc.SystemDesign.Resources;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemModel;
using System.ComponentModel.Composition;
using System.Xml.Linq;

namespace NationalInstruments.Slsc.SystemDesign.SystemModel
{
    /// <summary>
    /// Defines the generic Slsc Module Catalog Item for the SET-1240.
    /// </summary>
    [PartMetadata("RequiredFeatureToggle", SlscFeatureToggles.SlscSupport)]
    [ExportItemToCatalog(typeof(Set1240ModuleCatalogItem))]
    [WithHardwareIdentifierMetadata(16, 0xE86B, 0x1240)]
    [WithHardwareDetectionMetadata(HardwareDetection.Verified)]
    [WithModuleMetadata(typeof(SlscModuleConnectorCatalogItem))]
    public class Set1240ModuleCatalogItem : ICatalogItemExport<SlscModuleKind>
    {
        /// <summary>
        /// Used in the catalog key XName and again as the item name inside Build.
        /// </summary>
        private const string LocalName = "SET-1240";

        /// <summary>
        /// The Catalog key.
        /// </summary>
        public static readonly XName Name = XName.Get(LocalName, SlscSystemModelNamespaceSchema.ParsableNamespaceName);

        public void Build(ICatalogItemBuilder builder)
        {
            builder.BuildSlscModule(SlscModuleKind.Name, LocalizedStrings.SlscEmulationModule, LocalName);
        }
    }
}

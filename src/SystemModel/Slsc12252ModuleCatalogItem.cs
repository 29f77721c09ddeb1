/*
 * Registers the SLSC-12252 module in the catalog, visible only with the SLSC support toggle
 * enabled. Attributes carry its hardware identifier, verified detection and module connector
 * metadata. Build calls the shared helper with the fault-insertion display name, the same one the
 * SET-2090 item uses, to create an SLSC module root with one SLSC module connector.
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
    /// Defines the generic Slsc Module Catalog Item for the SLSC-12252 channel SLSC fault insertion module.
    /// </summary>
    [PartMetadata("RequiredFeatureToggle", SlscFeatureToggles.SlscSupport)]
    [ExportItemToCatalog(typeof(Slsc12252ModuleCatalogItem))]
    [WithHardwareIdentifierMetadata(16, 0x1093, 0x7A24)]
    [WithHardwareDetectionMetadata(HardwareDetection.Verified)]
    [WithModuleMetadata(typeof(SlscModuleConnectorCatalogItem))]
    public class Slsc12252ModuleCatalogItem : ICatalogItemExport<SlscModuleKind>
    {
        /// <summary>
        /// Supplies the catalog key's local part and the item name given to BuildSlscModule.
        /// </summary>
        private const string LocalName = "SLSC-12252";

        /// <summary>
        /// The Catalog key.
        /// </summary>
        public static readonly XName Name = XName.Get(LocalName, SlscSystemModelNamespaceSchema.ParsableNamespaceName);

        public void Build(ICatalogItemBuilder builder)
        {
            builder.BuildSlscModule(SlscModuleKind.Name, LocalizedStrings.SlscFaultInsertionModule, LocalName);
        }
    }
}

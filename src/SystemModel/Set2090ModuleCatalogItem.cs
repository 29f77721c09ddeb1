/*
 * Registers the SET-2090 module as a catalog item that exists only while the SLSC support toggle
 * is enabled. Its attributes supply the hardware identifier, verified detection and connector
 * metadata. Build passes the fault-insertion display name to the shared helper, which creates the
 * SLSC module root and attaches one SLSC module connector to it.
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
    /// Defines the generic Slsc Module Catalog Item for the SET-2090 fault insertion module.
    /// </summary>
    [PartMetadata("RequiredFeatureToggle", SlscFeatureToggles.SlscSupport)]
    [ExportItemToCatalog(typeof(Set2090ModuleCatalogItem))]
    [WithHardwareIdentifierMetadata(16, 0xE86B, 0x2090)]
    [WithHardwareDetectionMetadata(HardwareDetection.Verified)]
    [WithModuleMetadata(typeof(SlscModuleConnectorCatalogItem))]
    public class Set2090ModuleCatalogItem : ICatalogItemExport<SlscModuleKind>
    {
        /// <summary>
        /// Shared by the catalog key and the Build call, so both always use the same name.
        /// </summary>
        private const string LocalName = "SET-2090";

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

/*
 * Registers the SET-1215 module in the catalog only when the SLSC support toggle is on. Attributes
 * attach its hardware identifier, mark detection as verified and point its module metadata at the
 * SLSC module connector item. Build delegates to the shared helper, which creates an SLSC module
 * root under the simulation-module display name and gives it one SLSC module connector.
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
    /// Defines the generic Slsc Module Catalog Item for the SET-1215 simulation module.
    /// </summary>
    [PartMetadata("RequiredFeatureToggle", SlscFeatureToggles.SlscSupport)]
    [ExportItemToCatalog(typeof(Set1215ModuleCatalogItem))]
    [WithHardwareIdentifierMetadata(16, 0xE86B, 0x1215)]
    [WithHardwareDetectionMetadata(HardwareDetection.Verified)]
    [WithModuleMetadata(typeof(SlscModuleConnectorCatalogItem))]
    public class Set1215ModuleCatalogItem : ICatalogItemExport<SlscModuleKind>
    {
        /// <summary>
        /// This name serves both as the local part of the catalog key and as the item name passed
        /// to BuildSlscModule.
        /// </summary>
        private const string LocalName = "SET-1215";

        /// <summary>
        /// The Catalog key.
        /// </summary>
        public static readonly XName Name = XName.Get(LocalName, SlscSystemModelNamespaceSchema.ParsableNamespaceName);

        public void Build(ICatalogItemBuilder builder)
        {
            builder.BuildSlscModule(SlscModuleKind.Name, LocalizedStrings.SlscSimulationModule, LocalName);
        }
    }
}

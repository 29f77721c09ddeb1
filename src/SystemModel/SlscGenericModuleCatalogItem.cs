/*
 * Defines a generic SLSC module catalog item that is gated by the SLSC support toggle. Unlike the
 * specific module items, it carries no hardware identifier attribute. Its Build repeats the
 * BuildSlscModule steps inline: it creates an SLSC module root under the generic-module display
 * name, then adds the single SLSC module connector.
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
    /// Defines the generic Slsc Module Catalog Item.
    /// </summary>
    [PartMetadata("RequiredFeatureToggle", SlscFeatureToggles.SlscSupport)]
    [ExportItemToCatalog(typeof(SlscGenericModuleCatalogItem))]
    [WithHardwareDetectionMetadata(HardwareDetection.Verified)]
    [WithModuleMetadata(typeof(SlscModuleConnectorCatalogItem))]
    public class SlscGenericModuleCatalogItem : ICatalogItemExport<SlscModuleKind>
    {
        /// <summary>
        /// The root is created under this name, which is also the local part of the catalog key
        /// below.
        /// </summary>
        private const string LocalName = "GenericSlscModuleCatalogItem";

        public static readonly XName Name = XName.Get(LocalName, SlscSystemModelNamespaceSchema.ParsableNamespaceName);

        public void Build(ICatalogItemBuilder builder)
        {
            var moduleHelper = builder.GetHighLevelHelper<IModuleHighLevelHelper>();

            IProcess process = moduleHelper.CreateRoot(SlscModuleKind.Name, LocalizedStrings.SlscGenericModule, LocalName);
            moduleHelper.AddModuleConnector(process, new SlscModuleSlotConnectorInfo());
        }
    }
}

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
    /// Defines the generic SLSC Module Catalog Item for the SLSC-12201 digital module.
    /// </summary>
    [PartMetadata("RequiredFeatureToggle", SlscFeatureToggles.SlscSupport)]
    [ExportItemToCatalog(typeof(Slsc12201ModuleCatalogItem))]
    [WithHardwareIdentifierMetadata(16, 0x1093, 0x1002)]
    [WithHardwareDetectionMetadata(HardwareDetection.Verified)]
    [WithModuleMetadata(typeof(SlscModuleConnectorCatalogItem))]
    public class Slsc12201ModuleCatalogItem : ICatalogItemExport<SlscModuleKind>
    {
        private const string LocalName = "SLSC-12201";

        /// <summary>
        /// The Catalog key.
        /// </summary>
        public static readonly XName Name = XName.Get(LocalName, SlscSystemModelNamespaceSchema.ParsableNamespaceName);

        public void Build(ICatalogItemBuilder builder)
        {
            // Create SlscModuleKind and add a 'SLSC' module connector.
            builder.BuildSlscModule(SlscModuleKind.Name, LocalizedStrings.SlscDigitalModule, LocalName);
        }
    }
}

/*
 * Defines the restricted-access connector catalog item that SLSC module connectors and chassis
 * slot connectors refer to through Name. Build creates a connector root of the SLSC module
 * connector port kind, and the connector metadata attribute links the item to that same kind.
 */
using NationalInstruments.SourceModel;
using NationalInstruments.SystemModel;
using System.Xml.Linq;

namespace NationalInstruments.Slsc.SystemDesign.SystemModel
{
    /// <summary>
    /// Defines the SLSC module connector catalog item
    /// </summary>
    [ExportItemToCatalog(typeof(SlscModuleConnectorCatalogItem), AccessModifier = CatalogAccessModifier.Restricted)]
    [WithConnectorMetadata(typeof(SlscModuleConnectorPortKind))]
    public class SlscModuleConnectorCatalogItem : ICatalogItemExport<ConnectorKind>
    {
        private const string LocalName = "SlscModuleConnector";

        /// <summary>
        /// The Catalog key.
        /// </summary>
        public static readonly XName Name = XName.Get(LocalName, SlscSystemModelNamespaceSchema.ParsableNamespaceName);

        public void Build(ICatalogItemBuilder builder)
        {
            var connectorHelper = builder.GetHighLevelHelper<IConnectorHighLevelHelper>();

            connectorHelper.CreateRoot(SlscModuleConnectorPortKind.Name, LocalName);
        }
    }
}

/*
 * Defines the SLSC-12001 chassis catalog item, gated by the SLSC support toggle and detected by
 * vendor name, model name and numeric identifiers. Build creates a network chassis process and
 * then adds a network controller subprocess. It then adds twelve SLSC slots, each of which accepts
 * the SLSC module connector, and finally sets the supported reset modes value on the chassis.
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
    /// Defines the generic SLSC Chassis Catalog Item for the SLSC-12001- chassis.
    /// </summary>
    [PartMetadata("RequiredFeatureToggle", SlscFeatureToggles.SlscSupport)]
    [ExportItemToCatalog(typeof(Slsc12001ChassisCatalogItem))]
    [WithHardwareIdentifierMetadata("National Instruments", "NI SLSC-12001", 6, 4243, 30890)]
    [WithHardwareDetectionMetadata(HardwareDetection.VerifiedWithModel)]
    public class Slsc12001ChassisCatalogItem : ICatalogItemExport<SlscChassisKind>
    {
        private const string LocalName = "SLSC-12001";
        /// <summary>
        /// The Catalog key.
        /// </summary>
        public static readonly XName Name = XName.Get(LocalName, SlscSystemModelNamespaceSchema.ParsableNamespaceName);

        public void Build(ICatalogItemBuilder builder)
        {
            // Later steps all attach to this returned chassis process, so it must be built first.
            IProcess chassisProcess = builder.BuildNetworkChassis(
                SlscChassisKind.Name,
                LocalizedStrings.SlscChassis,
                LocalName,
                true);

            builder.CreateSubprocess<NetworkControllerKind>(
                chassisProcess,
                "NetworkController");

            // This call creates slots Slot1 through Slot12, each with one connector.
            builder.AddSlscSlotConnectors(chassisProcess, 12);

            builder.SetValue(chassisProcess, DiscoverySymbols.SupportedResetModes, 1);
        }
    }
}

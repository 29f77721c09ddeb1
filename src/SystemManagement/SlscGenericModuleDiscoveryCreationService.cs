/*
 * Creates a generic slsc module entry for discovered resources that no specific catalog item
 * covers. The discovery framework calls it for resources tagged slsc. It returns without creating
 * anything unless the resource's bag exists, has no mapped catalog item, connects to a
 * VXIbusExpress backplane, names slsc as its first driver, has a slot of at least 1 and is
 * present.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using NationalInstruments.Core;
using NationalInstruments.Slsc.SystemDesign.SystemModel;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Slsc.SystemDesign.SystemManagement
{
    [Export(typeof(IDiscoveryCreationService<ISystemApiBackEnd>))]
    [ExportMetadata("SupportedTags", new[] { "slsc" })]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [PartMetadata(
        "RequiredFeatureToggle",
        "Slsc.SystemDesign.FeatureToggle.SlscSupport")]
    internal class SlscGenericModuleDiscoveryCreationService : IDiscoveryCreationService<ISystemApiBackEnd>, IWeightedService
    {
        [ImportingConstructor]
        public SlscGenericModuleDiscoveryCreationService(
            HardwareIdentifierToCatalogItemMap identifierToCatalogItemMap)
        {
            _identifierToCatalogItemMap = identifierToCatalogItemMap;
        }

        public IEnumerable<string> SupportedTags => "slsc".ToEnumerable();

        public void CreateContentForResource(ISystemApiBackEnd backEnd, IDiscoveryResource resource, IDiscoveryCreationContext context)
        {
            IReadOnlyPropertyBag bag = backEnd.GetBagForResource(resource);

            // A mapped identifier means a specific catalog item handles this module, so no generic
            // content is made.
            if (bag == null || FoundMatchingCatalogItem(bag))
            {
                return;
            }

            var connectsToBackplane = bag.GetConnectsToBusType() == AttrBusType.VXIbusExpress;
            var isHighestWeighted = IsSlscHighestWeightedExpert(bag);
            // A missing slot number defaults to -1, and slot 0 also fails, so only slots from 1
            // upward qualify.
            var validChannelNumber = bag.GetPropertyOrDefault<int>(AttributeTag.SlotNumber, -1) >= 1;
            var isPresent = bag.ItemPresentStatusMatches(IsPresentStatus.Present);

            if (!connectsToBackplane || !isHighestWeighted || !validChannelNumber || !isPresent)
            {
                return;
            }

            context.CreateContentForResource(resource, SlscGenericModuleCatalogItem.Name, bag.GetDiscoveryAddressItemUniqueName());
        }

        // The same fixed weight is returned for every requested type.
        public double GetWeight<T>()
            => 0.02;

        // Passes only when the first driver program name equals "slsc" exactly, compared
        // case-sensitively.
        private static bool IsSlscHighestWeightedExpert(IReadOnlyPropertyBag propertyBag)
            => (string)propertyBag[AttributeTag.DriverProgName0] == "slsc";

        private bool FoundMatchingCatalogItem(IReadOnlyPropertyBag propertyBag)
        {
            var id = propertyBag.GetHardwareIdentifier();
            return id != null &&
                   _identifierToCatalogItemMap.TryGetCatalogItemName(id, out var _);
        }

        private readonly HardwareIdentifierToCatalogItemMap _identifierToCatalogItemMap;
    }
}

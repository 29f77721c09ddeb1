/*
 * Provides builder extensions that the SLSC catalog items share. One adds numbered chassis slots
 * that accept the SLSC module connector. The other creates an SLSC module root and attaches its
 * module connector.
 */
using NationalInstruments.SourceModel;
using NationalInstruments.SystemModel;

namespace NationalInstruments.Slsc.SystemDesign.SystemModel
{
    internal static class SlscCatalogItemUtilities
    {
        internal static void AddSlscSlotConnectors(this ICatalogItemBuilder builder, IProcess chassis, int slotCount)
        {
            var chassisHelper = builder.GetHighLevelHelper<IChassisHighLevelHelper>();

            // Slots are numbered from 1. With slotCount 3, it adds Slot1, Slot2 and Slot3 at
            // indices 1 to 3; a slotCount of zero or less adds none.
            for (var i = 1; i <= slotCount; ++i)
            {
                // Each slot gets a single connector named after its number, for example
                // "Slot2Connector", which accepts the SLSC module connector item.
                var connectors = new[]
                {
                    new SlotConnectorInfo(string.Format("Slot{0}Connector", i), SlscModuleConnectorCatalogItem.Name)
                };

                chassisHelper.AddSlot(chassis, string.Format("Slot{0}", i), i, connectors);
            }
        }

        internal static IProcess BuildSlscModule(this ICatalogItemBuilder builder, KindName formFactorKind, string localizedHardwareName, string catalogItemLocalName)
        {
            var moduleHelper = builder.GetHighLevelHelper<IModuleHighLevelHelper>();

            IProcess process = moduleHelper.CreateRoot(formFactorKind, localizedHardwareName, catalogItemLocalName);
            // The connector is added after the root is created, and the root is returned so
            // callers can extend it.
            moduleHelper.AddModuleConnector(process, new SlscModuleSlotConnectorInfo());
            return process;
        }
    }
}

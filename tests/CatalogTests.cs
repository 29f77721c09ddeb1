/*
 * Tests that the plugin's catalog items build the expected chassis, module and connector process
 * trees, and that hardware identifiers, palette entries and per-platform driver lists resolve to
 * those items. Every test reads from a PluginHost made from the feature-toggle assembly, using its
 * Catalog, IdentifierMap, Palette and Services. Two tests pair ModuleItems with other arrays by
 * position, so the order of that array matters.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.Restricted.FeatureToggles;
using NationalInstruments.Shell;
using NationalInstruments.Slsc.SystemDesign.SystemDiagram;
using NationalInstruments.Slsc.SystemDesign.SystemModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemManagement;
using Xunit;

namespace Slsc.SystemDesign.Tests
{
    public class CatalogTests
    {
        /// <summary>
        /// The order here must match displayNames in the module test and identifiers in the mapping
        /// test, since both pair by position.
        /// </summary>
        private static readonly XName[] ModuleItems =
        {
            Slsc12201ModuleCatalogItem.Name, Slsc12252ModuleCatalogItem.Name, Set1215ModuleCatalogItem.Name,
            Set1240ModuleCatalogItem.Name, Set2090ModuleCatalogItem.Name, SlscGenericModuleCatalogItem.Name,
        };

        /// <summary>
        /// xUnit makes a new instance of this class for each test, so each test gets its own host.
        /// </summary>
        private readonly PluginHost _host = new PluginHost(typeof(SlscFeatureToggles).Assembly);

        [Fact]
        public void ChassisItemBuildsNetworkChassisWithTwelveSlots()
        {
            var chassis = _host.Catalog.Build(Slsc12001ChassisCatalogItem.Name);

            Assert.Equal(("SLSC-12001", SlscChassisKind.Name, "Slsc Chassis"), (chassis.Name, chassis.Kind, chassis.DisplayName));
            Assert.Equal(NetworkControllerKind.Name, chassis.Children.Single(c => c.Name == "NetworkController").Kind);
            // Only slot processes carry a SlotIndex, so the NetworkController child is left out
            // here.
            var slots = chassis.Children.Cast<Process>().Where(c => c.SlotIndex != null).ToList();
            // The twelve slots must carry indices 1 through 12, in child order.
            Assert.Equal(Enumerable.Range(1, 12), slots.Select(s => s.SlotIndex.Value));
            Assert.All(slots, slot =>
            {
                Assert.Equal($"Slot{slot.SlotIndex}", slot.Name);
                // Each slot holds exactly one connector, named after its slot, which accepts the
                // SLSC module connector item.
                var connector = (Process)Assert.Single(slot.Children);
                Assert.Equal(($"Slot{slot.SlotIndex}Connector", SlscModuleConnectorCatalogItem.Name), (connector.Name, connector.ConnectorItem));
            });
            Assert.True(chassis.TryGetValue(DiscoverySymbols.SupportedResetModes, out var resetModes));
            // The reset modes value is checked as a plain number and is not read here.
            Assert.Equal(1, resetModes);
        }

        [Fact]
        public void ModuleItemsBuildModuleRootWithSlscConnectorAndFitEverySlot()
        {
            var displayNames = new[] { "Slsc Digital Module", "Slsc Fault Insertion Module", "Slsc Simulation Module", "Slsc Emulation Module", "Slsc Fault Insertion Module", "Slsc Generic Module" };
            // Slot names end in a digit and NetworkController ends in "Controller", so the
            // "Connector" suffix picks out just the twelve slot connectors.
            var slotConnectors = _host.Catalog.Build(Slsc12001ChassisCatalogItem.Name).Descendants().Where(p => p.Name.EndsWith("Connector")).ToList();

            // Both arrays have six entries, so each module item is checked against the display
            // name at its position.
            foreach (var (item, displayName) in ModuleItems.Zip(displayNames))
            {
                var module = _host.Catalog.Build(item);
                Assert.Equal((item.LocalName, SlscModuleKind.Name, displayName), (module.Name, module.Kind, module.DisplayName));
                var connector = (Process)Assert.Single(module.Children);
                Assert.Equal(("SLSC", SlscModuleConnectorCatalogItem.Name), (connector.Name, connector.ConnectorItem));
                // Fits compares the module's WithModuleMetadata connector item with the item each
                // slot connector accepts; a count of 12 means the module fits every slot.
                Assert.Equal(12, slotConnectors.Count(slot => _host.Catalog.Fits(item, slot)));
            }

            var port = _host.Catalog.Build(SlscModuleConnectorCatalogItem.Name);
            Assert.Equal(("SlscModuleConnector", SlscModuleConnectorPortKind.Name), (port.Name, port.Kind));
        }

        [Fact]
        public void HardwareIdentifiersMapToCatalogItems()
        {
            // Zip stops at the shorter array, so these five pairs cover the first five module
            // items and the generic module is not looked up.
            var identifiers = new[] { (0x1093, 0x1002), (0x1093, 0x7A24), (0xE86B, 0x1215), (0xE86B, 0x1240), (0xE86B, 0x2090) };
            // 4243 is 0x1093, the same vendor number that two module pairs use; the names play no
            // part, since the map matches only bus type, vendor number and model number.
            Assert.True(_host.IdentifierMap.TryGetCatalogItemName(new HardwareIdentifier("National Instruments", "NI SLSC-12001", 6, 4243, 30890), out var chassis));
            Assert.Equal(Slsc12001ChassisCatalogItem.Name, chassis);
            foreach (var ((vendor, model), item) in identifiers.Zip(ModuleItems))
            {
                Assert.True(_host.IdentifierMap.TryGetCatalogItemName(new HardwareIdentifier(null, null, 16, vendor, model), out var found));
                Assert.Equal(item, found);
            }

            // An unknown model number finds no item.
            Assert.False(_host.IdentifierMap.TryGetCatalogItemName(new HardwareIdentifier(null, null, 16, 0x1093, 0x9999), out _));
            // A known vendor and model on bus type 6 instead of 16 also fails, because the bus
            // type must match too.
            Assert.False(_host.IdentifierMap.TryGetCatalogItemName(new HardwareIdentifier(null, null, 6, 0x1093, 0x1002), out _));
        }

        [Fact]
        public void EachDisplayInfoGivesItsItemAPaletteEntry()
        {
            // The generic module has no row here, so the palette should hold exactly these six
            // entries.
            var expected = new (Type Info, Type Item, string Name, Type Category)[]
            {
                (typeof(Slsc12001ChassisDisplayInfo), typeof(Slsc12001ChassisCatalogItem), "SLSC-12001", typeof(SlscChassisPaletteCategory)),
                (typeof(Slsc12201ModuleDisplayInfo), typeof(Slsc12201ModuleCatalogItem), "SLSC-12201", typeof(SlscDigitalIOPaletteCategory)),
                (typeof(Slsc12252ModuleDisplayInfo), typeof(Slsc12252ModuleCatalogItem), "SLSC-12252", typeof(SlscModulePaletteCategory)),
                (typeof(Set1215ModuleDisplayInfo), typeof(Set1215ModuleCatalogItem), "SET-1215", typeof(SlscModulePaletteCategory)),
                (typeof(Set1240ModuleDisplayInfo), typeof(Set1240ModuleCatalogItem), "SET-1240", typeof(SlscModulePaletteCategory)),
                (typeof(Set2090ModuleDisplayInfo), typeof(Set2090ModuleCatalogItem), "SET-2090", typeof(SlscModulePaletteCategory)),
            };

            var palette = _host.Palette;
            Assert.Equal(expected.Length, palette.Entries.Count);
            foreach (var (info, item, name, category) in expected)
            {
                var entry = palette.Entries[info];
                // Each entry must list exactly one item and carry a weight of 0.0.
                Assert.Equal((item, name, category, 0.0), (Assert.Single(entry.Items), entry.Name, entry.Category, entry.Weight));
                Assert.Equal((name, "Model"), (entry.ContextHelp.Topic, entry.ContextHelp.HelpType));
                Assert.EndsWith("PlaceholderVector_96.xml", entry.DiagramIcons.IconViewIconPath);
            }
        }

        [Fact]
        public void RequiredDriversArePerPlatformForChassisAndModules()
        {
            // The filter keeps packages whose platforms include the one asked for, in their given
            // order: Windows expects both packages, while the two Linux RT platforms expect only
            // ni-slsc.
            var expected = new[] { (PlatformSupportType.Windows, "ni-slsc ni-slsc-runtime"), (PlatformSupportType.LinuxRt32, "ni-slsc"), (PlatformSupportType.LinuxRt64, "ni-slsc") };
            foreach (var kind in new[] { SlscChassisKind.Name, SlscModuleKind.Name })
            {
                foreach (var (platform, packages) in expected)
                {
                    // The chassis kind and the module kind must each resolve a required-software
                    // service that gives the same lists.
                    var required = _host.Services.GetService<RequiredSoftwareService>(kind).GetRequiredSoftware(platform).ToList();
                    Assert.Equal(packages, string.Join(" ", required.Select(p => p.Name)));
                    Assert.All(required, p => Assert.Equal(("22.8.0", true), (p.MinimumRequiredVersion, p.IsRequired)));
                    Assert.Equal("LINUX MODULE TEMPLATE", required[0].DisplayName);
                }
            }
        }
    }
}

using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using NationalInstruments.Design;
using NationalInstruments.MetaDiagram.Design;
using NationalInstruments.Restricted.FeatureToggles;
using NationalInstruments.Shell;
using NationalInstruments.Slsc.SystemDesign.SystemModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.Core;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;

namespace SlscExample
{
    /// <summary>
    /// Does the host's part: loads the plug-in through MEF, hands it the hardware of the given file,
    /// and prints what each job returns.
    /// </summary>
    public static class Program
    {
        private const string SystemId = "system-1";
        private static readonly AttributeTag AddedToLocalConfiguration = new AttributeTag(0x21000000, PropertyType.BOOL);
        private static readonly AttributeTag EnableWebServer = new AttributeTag(0x21004000, PropertyType.BOOL);

        public static async Task<int> Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: SlscExample HARDWARE-FILE ADDRESS USERNAME PASSWORD");
                return 2;
            }

            var host = new PluginHost(typeof(SlscFeatureToggles).Assembly);
            HardwareFile.Load(File.ReadAllText(args[0]), host.LocalHardware, host.RemoteHardware);

            Console.WriteLine($"SLSC support enabled: {SlscFeatureToggles.IsSlscSupportEnabled} (toggle on in the host: {host.IsToggleOn(SlscFeatureToggles.SlscSupport)})");
            Console.WriteLine($"plug-in parts composed: {host.Parts.Parts.Count()}");
            var schema = host.Container.GetExportedValue<NamespaceSchema>();
            Console.WriteLine($"schema: {schema.NamespaceName} version {schema.Version} (oldest compatible {schema.OldestCompatibleVersion}), feature set '{schema.FeatureSetName}'");
            Console.WriteLine($"kinds: {string.Join(", ", host.Container.GetExportedValues<Kind>().Select(k => KindName.Of(k.GetType())))}");
            Console.WriteLine($"symbols: {string.Join(", ", host.Container.GetExportedValues<SymbolsExport>().SelectMany(s => s.Symbols))}");

            PrintCatalog(host);

            Console.WriteLine();
            var discovery = host.Container.GetExportedValue<INetworkHardwareDiscovery>();
            discovery.SubscribeToDiscoveryEvents();
            PrintDiscovered(discovery);

            var (address, username, password) = (args[1], args[2], args[3]);
            AvailableHardwareInfo[] found = null;
            IProcess[] added = null;
            try
            {
                found = (await discovery.GetHardwareAtAddressAsync(address, username, password)).ToArray();
                Console.WriteLine($"found at {address}: {string.Join(", ", found.Select(h => $"'{h.DisplayName}' serial {h.SerialNumber} at {h.NetworkConnectionAddress}, {h.RegistrationState}"))}");
                added = (await discovery.AddHardwareToSystemAsync(SystemId, found, username, password)).ToArray();
                Console.WriteLine($"added to {SystemId}: {string.Join(", ", added.Select(p => p.Name))}");
                Console.WriteLine($"deployed bag: {FormatBag(host.DeploymentManager.DeployedBags[SystemId])}");
            }
            catch (Exception exception)
            {
                Console.WriteLine($"{(found == null ? "find" : "add")} failed: {exception.GetType().Name}: {exception.Message} {exception.InnerException?.Message}");
            }

            discovery.UnsubscribeFromDiscoveryEvents();
            Console.WriteLine();
            Console.Write("after unsubscribing, ");
            PrintDiscovered(discovery);
            return 0;
        }

        private static void PrintDiscovered(INetworkHardwareDiscovery discovery)
            => Console.WriteLine($"discovered: {string.Join(", ", discovery.DiscoveredHardware.Select(h => $"'{h.DisplayName}' serial {h.SerialNumber} at {h.NetworkConnectionAddress}"))}");

        private static string FormatBag(PropertyBag bag)
            => string.Join(", ", bag.Properties.Select(p => $"{p.Key} = {p.Value}"));

        private static void PrintCatalog(PluginHost host)
        {
            var palette = host.Palette;
            var slots = host.Catalog.Items.Keys
                .SelectMany(name => host.Catalog.Build(name).Descendants().Where(p => p.SlotIndex != null).Select(slot => (Chassis: name, Slot: slot)))
                .ToList();
            foreach (var name in host.Catalog.Items.Keys.OrderBy(n => n.LocalName))
            {
                Console.WriteLine();
                var root = host.Catalog.Build(name);
                PrintTree(root, "");
                var identifier = host.IdentifierMap.GetHardwareIdentifier(name);
                if (identifier != null)
                {
                    host.IdentifierMap.TryGetCatalogItemName(identifier, out var mapped);
                    Console.WriteLine($"  identifier: bus {identifier.BusType}, vendor 0x{identifier.VendorNumber:X}, model 0x{identifier.ModelNumber:X} -> {mapped?.LocalName}");
                }

                var entry = palette.Entries.Values.FirstOrDefault(e => e.Items.Contains(host.Catalog.Items[name].GetType()));
                if (entry != null)
                {
                    Console.WriteLine($"  palette: '{entry.Name}' in {entry.Category.Name}, weight {entry.Weight}, context help {entry.ContextHelp.Topic} ({entry.ContextHelp.HelpType}), icon {Path.GetFileName(entry.DiagramIcons.SearchIconPath)}");
                }

                if (root.Kind == SlscModuleKind.Name)
                {
                    var fits = slots.Where(s => s.Slot.Children.Cast<Process>().Any(c => host.Catalog.Fits(name, c)));
                    Console.WriteLine($"  fits: {string.Join(", ", fits.GroupBy(s => s.Chassis.LocalName, s => s.Slot.SlotIndex).Select(g => $"{g.Key} slots {string.Join(" ", g)}"))}");
                }
            }

            var unknown = new HardwareIdentifier(null, null, 16, 0x1093, 0x9999);
            Console.WriteLine($"identifier bus 16, vendor 0x1093, model 0x9999 maps to a catalog item: {host.IdentifierMap.TryGetCatalogItemName(unknown, out _)}");

            Console.WriteLine();
            foreach (var kind in new[] { SlscChassisKind.Name, SlscModuleKind.Name })
            {
                var service = host.Services.GetService<RequiredSoftwareService>(kind);
                foreach (var platform in new[] { PlatformSupportType.Windows, PlatformSupportType.LinuxRt32, PlatformSupportType.LinuxRt64 })
                {
                    var packages = service.GetRequiredSoftware(platform).Select(p => $"{p.Name} >= {p.MinimumRequiredVersion} ('{p.DisplayName}', required: {p.IsRequired})");
                    Console.WriteLine($"required drivers for {kind} on {platform}: {string.Join(", ", packages)}");
                }
            }
        }

        private static void PrintTree(IProcess process, string indent)
        {
            var node = (Process)process;
            var values = string.Join(", ", node.Values.Select(v => $"{v.Key} = {Format(v.Value)}"));
            Console.WriteLine($"{indent}{node.Name} ({node.Kind?.LocalName ?? "slot " + node.SlotIndex}) '{node.DisplayName}'"
                + (node.ConnectorItem != null ? $" connector {node.ConnectorItem.LocalName}" : "")
                + (values.Length > 0 ? $" [{values}]" : ""));
            foreach (var child in node.Children)
            {
                PrintTree(child, indent + "  ");
            }
        }

        private static string Format(object value)
            => value is IEnumerable list && !(value is string) ? string.Join(" ", list.Cast<object>()) : $"{value}";
    }
}

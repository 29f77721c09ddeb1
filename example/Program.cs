/*
 * Runs an SLSC plug-in from the command line against a hardware file, a network address and a
 * username and password. It first prints what the host composed: the schema, kinds, symbols,
 * catalog trees, hardware identifiers, palette entries, slot fits and required drivers. It then
 * subscribes to discovery, finds hardware at the address, adds it to system "system-1" and flags
 * the matching local chassis. Next it builds content for each local resource with the "slsc"
 * expert and reads that content back from the resource's bag. For the added chassis it toggles
 * Start Web Server and deploys that change. ReadBack always runs before PrintPane, and the web
 * server step needs the commands that PrintPane returns.
 */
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
using NationalInstruments.SystemDiagram.Design;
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
        /// <summary>
        /// Set to true on the added chassis's local bag further down, after which the discovery
        /// listing is printed again for comparison.
        /// </summary>
        private static readonly AttributeTag AddedToLocalConfiguration = new AttributeTag(0x21000000, PropertyType.BOOL);
        /// <summary>
        /// Read from the deployed bag after the web server change, to show the value that reached
        /// the system.
        /// </summary>
        private static readonly AttributeTag EnableWebServer = new AttributeTag(0x21004000, PropertyType.BOOL);

        public static async Task<int> Main(string[] args)
        {
            // Any argument count other than four prints the usage and exits with 2 before a host
            // is built.
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: SlscExample HARDWARE-FILE ADDRESS USERNAME PASSWORD");
                return 2;
            }

            var host = new PluginHost(typeof(SlscFeatureToggles).Assembly);
            // The hardware file fills the host's local and remote hardware before anything queries
            // them, so discovery and the resource loop below see its resources.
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
            // Paired with UnsubscribeFromDiscoveryEvents near the end, and each is followed by a
            // discovery listing so the two states can be compared.
            discovery.SubscribeToDiscoveryEvents();
            PrintDiscovered(discovery);

            var (address, username, password) = (args[1], args[2], args[3]);
            // found and added stay null when their step throws; the catch uses found to tell which
            // step failed, and the chassis work below is skipped while added is null.
            AvailableHardwareInfo[] found = null;
            IProcess[] added = null;
            try
            {
                // ToArray materializes the result once, because it is printed, passed to the add
                // and indexed as found[0] later.
                found = (await discovery.GetHardwareAtAddressAsync(address, username, password)).ToArray();
                Console.WriteLine($"found at {address}: {string.Join(", ", found.Select(h => $"'{h.DisplayName}' serial {h.SerialNumber} at {h.NetworkConnectionAddress}, {h.RegistrationState}"))}");
                added = (await discovery.AddHardwareToSystemAsync(SystemId, found, username, password)).ToArray();
                Console.WriteLine($"added to {SystemId}: {string.Join(", ", added.Select(p => p.Name))}");
                // An exception here is reported as an "add" failure, since found is already set by
                // then.
                Console.WriteLine($"deployed bag: {FormatBag(host.DeploymentManager.DeployedBags[SystemId])}");
            }
            catch (Exception exception)
            {
                // found is null only when the address lookup threw, so the message says "find";
                // the inner exception's message is appended when there is one.
                Console.WriteLine($"{(found == null ? "find" : "add")} failed: {exception.GetType().Name}: {exception.Message} {exception.InnerException?.Message}");
            }

            // The System API reports a local chassis as added once it is in the system.
            var addedResource = added == null ? null : host.LocalHardware.Resources.FirstOrDefault(
                r => r.Bag.GetPropertyOrDefault(AttributeTag.ItemIsChassis, false) && r.Bag.GetPropertyOrDefault(AttributeTag.SerialNumber, "") == found[0].SerialNumber);
            // addedResource is a local chassis whose serial number equals the first found item's;
            // it stays null when nothing was added or no local chassis matches.
            if (addedResource != null)
            {
                // Going through Change makes the local manager raise ResourcesUpdated with this
                // resource listed as changed, rather than editing the bag unseen.
                host.LocalHardware.Change(addedResource.ResourceId, bag => bag.SetProperty(AddedToLocalConfiguration, true, false));
                Console.Write("after the System API reports it added, ");
                PrintDiscovered(discovery);
            }

            var site = new DocumentEditSite();
            // ToList takes a snapshot of the matching resources, so work inside the loop does not
            // enumerate the manager's live list.
            foreach (var resource in host.LocalHardware.Resources.Where(r => r.Bag.HasExpert("slsc")).ToList())
            {
                Console.WriteLine();
                Process content;
                var identifier = resource.Bag.GetHardwareIdentifier();
                // A resource whose hardware identifier maps to a catalog item gets that item's
                // built process, marked as discovery content; otherwise every discovery creation
                // service for its bag writes into one shared context and the first created process
                // is used.
                if (identifier != null && host.IdentifierMap.TryGetCatalogItemName(identifier, out var item))
                {
                    content = host.Catalog.Build(item);
                    content.IsDiscoveryContent = true;
                    Console.WriteLine($"{resource.ResourceId}: {item.LocalName}");
                }
                else
                {
                    var context = new DiscoveryCreationContext(host.Catalog);
                    foreach (var service in host.GetDiscoveryCreationServices(resource.Bag))
                    {
                        service.CreateContentForResource(host.LocalHardware, resource, context);
                    }

                    content = context.Created.FirstOrDefault();
                    Console.WriteLine($"{resource.ResourceId}: no catalog item, generic content created: {(content == null ? "none" : $"{content.Name} '{content.DisplayName}'")}");
                    // When no service created anything the resource is skipped, so ReadBack and
                    // PrintPane only ever receive content.
                    if (content == null)
                    {
                        continue;
                    }
                }

                // ReadBack runs before PrintPane so the printed pane is built from content already
                // updated from the bag.
                ReadBack(host, content, resource.Bag);
                Console.WriteLine($"  connection status: {host.GetStatusService(resource.Bag).GetResourceConnectionStatus(host.LocalHardware, resource)}");
                PrintPane(host, content, site);
            }

            // added[0] is cast to Process, so this path requires the first added item to be a
            // Process.
            if (added != null)
            {
                Console.WriteLine();
                var chassis = (Process)added[0];
                Console.WriteLine($"added chassis {chassis.Name}:");
                // Without a matching local chassis there is no bag to read from, so the chassis
                // keeps its values from the add.
                if (addedResource != null)
                {
                    ReadBack(host, chassis, addedResource.Bag);
                }

                var pane = PrintPane(host, chassis, site);
                // Flattens the panes two levels deep: each top-level item followed by its direct
                // children; deeper items are not searched.
                var commands = pane.Panes.SelectMany(p => p.Children).SelectMany(i => i.Children.Prepend(i)).Select(i => i.Command).ToList();
                // Single throws unless exactly one command carries this label.
                var toggle = commands.Single(c => c.LabelTitle == "Start Web Server");
                // IsChecked returns null for a command that is not checkable; comparing with true
                // turns that into false.
                var before = toggle.IsChecked(chassis) == true;
                toggle.Execute(chassis, site);
                // An Execute that leaves the checked state unchanged is taken as a disabled
                // command, so nothing is deployed.
                if (toggle.IsChecked(chassis) == before)
                {
                    Console.WriteLine("  Start Web Server is disabled: nothing to deploy");
                }
                else
                {
                    // Describes a Modify of the chassis's catalog item, named by the chassis name
                    // in its kind's namespace, with EnableWebServer moving from before to its
                    // opposite; for example, before false gives a change from false to true.
                    var change = ResourceChangeDescriptor.CreateBuilder()
                        .WithMode(ResourceChangeMode.Modify)
                        .WithCatalogInfo(XName.Get(chassis.Name, chassis.Kind.NamespaceName), host.Catalog)
                        .WithSymbolValueChange(SlscSymbols.EnableWebServer, before, !before)
                        .Build();
                    var result = await host.DeploymentManager.DeployResourceChangesAsync(SystemId, change, ResourceDependencyMode.AllowDependenciesToChange);
                    var bag = host.DeploymentManager.DeployedBags[SystemId];
                    // A failed result prints its error; otherwise the deployed bag's
                    // EnableWebServer value is printed, and ReadBack then refreshes the chassis
                    // from that deployed bag.
                    Console.WriteLine($"  Start Web Server toggled to {!before}; deployed: {(result.Failed ? result.Error : $"bag EnableWebServer = {bag[EnableWebServer]}")}");
                    ReadBack(host, chassis, bag);
                }

                // Runs last, after any deployment; Single again requires exactly one such command.
                commands.Single(c => c.LabelTitle == "Username and Password...").Execute(chassis, site);
            }

            discovery.UnsubscribeFromDiscoveryEvents();
            Console.WriteLine();
            Console.Write("after unsubscribing, ");
            PrintDiscovered(discovery);
            return 0;
        }

        /// <summary>
        /// Uses the resource change service registered for the content's kind, with a fresh
        /// DiscoveryModificationContext on each call, then prints every value of the content with
        /// lists joined by Format.
        /// </summary>
        private static void ReadBack(PluginHost host, Process content, IReadOnlyPropertyBag bag)
        {
            host.Services.GetService<SystemApiResourceChangeService>(content.Kind).UpdateContent(host.LocalHardware, content, bag, new DiscoveryModificationContext());
            Console.WriteLine($"  content: {string.Join(", ", content.Values.Select(v => $"{v.Key} = {Format(v.Value)}"))}");
        }

        /// <summary>
        /// A fresh context is filled by the kind's command content service and returned, so the
        /// caller can reach the presented commands.
        /// </summary>
        private static CommandPresentationContext PrintPane(PluginHost host, Process content, DocumentEditSite site)
        {
            var pane = new CommandPresentationContext();
            host.Services.GetService<CommandContentService>(content.Kind).CreateConfigurationPaneCommandContent(pane, content);
            foreach (var item in pane.Panes)
            {
                PrintPaneItem(item, content, site, "  ");
            }

            return pane;
        }

        /// <summary>
        /// An item without a command prints as a header with its visual. A command adds its enabled
        /// state, a checked state only when IsChecked is not null, and an image size only for a
        /// ContentCommand with a LargeImage. Children print depth-first, two more spaces per level.
        /// </summary>
        private static void PrintPaneItem(PresentedItem item, Process content, DocumentEditSite site, string indent)
        {
            var command = item.Command;
            Console.WriteLine(command == null
                ? $"{indent}{item.Visual}:"
                : $"{indent}'{command.LabelTitle}' ({item.Visual}) enabled: {command.IsEnabled(content, site)}"
                    + (command.IsChecked(content) is bool isChecked ? $", checked: {isChecked}" : "")
                    + (command is ContentCommand { LargeImage: not null } c ? $", image of {c.LargeImage.Length} bytes" : ""));
            foreach (var child in item.Children)
            {
                PrintPaneItem(child, content, site, indent + "  ");
            }
        }

        private static void PrintDiscovered(INetworkHardwareDiscovery discovery)
            => Console.WriteLine($"discovered: {string.Join(", ", discovery.DiscoveredHardware.Select(h => $"'{h.DisplayName}' serial {h.SerialNumber} at {h.NetworkConnectionAddress}"))}");

        private static string FormatBag(PropertyBag bag)
            => string.Join(", ", bag.Properties.Select(p => $"{p.Key} = {p.Value}"));

        /// <summary>
        /// slots pairs every slot (a descendant with a SlotIndex) of every catalog item with that
        /// item's name; it is built once so each module below can be checked against all of them.
        /// </summary>
        private static void PrintCatalog(PluginHost host)
        {
            var palette = host.Palette;
            var slots = host.Catalog.Items.Keys
                .SelectMany(name => host.Catalog.Build(name).Descendants().Where(p => p.SlotIndex != null).Select(slot => (Chassis: name, Slot: slot)))
                .ToList();
            // Items are printed in LocalName order, each from a freshly built process tree.
            foreach (var name in host.Catalog.Items.Keys.OrderBy(n => n.LocalName))
            {
                Console.WriteLine();
                var root = host.Catalog.Build(name);
                PrintTree(root, "");
                var identifier = host.IdentifierMap.GetHardwareIdentifier(name);
                if (identifier != null)
                {
                    // The return value is ignored; when nothing maps, mapped is null and the arrow
                    // is followed by nothing.
                    host.IdentifierMap.TryGetCatalogItemName(identifier, out var mapped);
                    Console.WriteLine($"  identifier: bus {identifier.BusType}, vendor 0x{identifier.VendorNumber:X}, model 0x{identifier.ModelNumber:X} -> {mapped?.LocalName}");
                }

                // Takes the first palette entry whose Items contains this catalog item's type;
                // items without an entry print no palette line.
                var entry = palette.Entries.Values.FirstOrDefault(e => e.Items.Contains(host.Catalog.Items[name].GetType()));
                if (entry != null)
                {
                    Console.WriteLine($"  palette: '{entry.Name}' in {entry.Category.Name}, weight {entry.Weight}, context help {entry.ContextHelp.Topic} ({entry.ContextHelp.HelpType}), icon {Path.GetFileName(entry.DiagramIcons.SearchIconPath)}");
                }

                // Only module items list fits. A slot counts when any of its Process children fits
                // the module, and results are grouped per chassis as "CHASSIS slots 1 2".
                if (root.Kind == SlscModuleKind.Name)
                {
                    var fits = slots.Where(s => s.Slot.Children.Cast<Process>().Any(c => host.Catalog.Fits(name, c)));
                    Console.WriteLine($"  fits: {string.Join(", ", fits.GroupBy(s => s.Chassis.LocalName, s => s.Slot.SlotIndex).Select(g => $"{g.Key} slots {string.Join(" ", g)}"))}");
                }
            }

            // Shows the lookup's answer for an identifier built here from fixed numbers, printed
            // as true or false.
            var unknown = new HardwareIdentifier(null, null, 16, 0x1093, 0x9999);
            Console.WriteLine($"identifier bus 16, vendor 0x1093, model 0x9999 maps to a catalog item: {host.IdentifierMap.TryGetCatalogItemName(unknown, out _)}");

            Console.WriteLine();
            // Two kinds times three platforms give six lines of required drivers.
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
            // A node without a Kind is labelled by its slot index instead, and the connector and
            // values parts are left out when empty.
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

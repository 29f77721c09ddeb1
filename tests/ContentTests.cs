/*
 * Tests that exercise the plug-in's chassis and module content against hardware loaded through
 * TestHost. Content is built from the catalog and filled from a resource bag by the kind's
 * SystemApiResourceChangeService. The kind's CommandContentService then supplies the configuration
 * pane, whose commands are checked against that content. Changes are pushed back through the
 * host's DeploymentManager and read again from the deployed bag, which closes the round trip.
 * LaunchWebBrowserHelpers.LaunchedAddresses is a static list shared by every test, so checks look
 * only at its last entry or at how its count changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.MetaDiagram.Design;
using NationalInstruments.Shell;
using NationalInstruments.Slsc.SystemDesign.SystemModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;
using Xunit;

namespace Slsc.SystemDesign.Tests
{
    public class ContentTests
    {
        /// <summary>
        /// The enable flag as a raw tag, read from the deployed bag to confirm the symbol change
        /// reached the stored properties.
        /// </summary>
        private static readonly AttributeTag EnableWebServer = new AttributeTag(0x21004000, PropertyType.BOOL);
        private readonly DocumentEditSite _site = new DocumentEditSite();

        /// <summary>
        /// The tags text is inserted verbatim and the parent key is left out when parent is null;
        /// for example Resource("m2", "", "chassis-2") yields { "id": "m2", "parent": "chassis-2",
        /// "experts": ["slsc"], "present": true, "tags": {  } }.
        /// </summary>
        private static string Resource(string id, string tags, string parent = null, string experts = "\"slsc\"", bool present = true)
            => $$"""{ "id": "{{id}}", {{(parent == null ? "" : $"\"parent\": \"{parent}\",")}} "experts": [{{experts}}], "present": {{(present ? "true" : "false")}}, "tags": { {{tags}} } }""";

        /// <summary>
        /// Module tags are appended after the defaults, so a caller can add keys or repeat one such
        /// as ModelNumber, SlotNumber or ConnectsToBusType to vary a single condition; every module
        /// gets chassis-1 as its parent.
        /// </summary>
        private static string Module(string id, string tags = "", string experts = "\"slsc\"", bool present = true)
            => Resource(id, "\"ConnectsToBusType\": 16, \"VendorNumber\": 4243, \"ModelNumber\": 39321, \"SlotNumber\": 2" + tags, "chassis-1", experts, present);

        /// <summary>
        /// Builds empty content for the catalog item and marks it as discovery content. The kind's
        /// resource change service then fills it from the bag, the same path the chassis test uses
        /// for discovered hardware.
        /// </summary>
        private static Process ReadContent(PluginHost host, XName item, IReadOnlyPropertyBag bag)
        {
            var content = host.Catalog.Build(item);
            content.IsDiscoveryContent = true;
            host.Services.GetService<SystemApiResourceChangeService>(content.Kind).UpdateContent(host.LocalHardware, content, bag, new DiscoveryModificationContext());
            return content;
        }

        /// <summary>
        /// Asserts that the kind produces exactly one configuration pane and returns that pane's
        /// top-level items.
        /// </summary>
        private static List<PresentedItem> Pane(PluginHost host, Process content)
        {
            var context = new CommandPresentationContext();
            host.Services.GetService<CommandContentService>(content.Kind).CreateConfigurationPaneCommandContent(context, content);
            return Assert.Single(context.Panes).Children;
        }

        [Fact]
        public async Task ChassisPaneTogglesAndDeploysTheWebServer()
        {
            var host = TestHost.CreateWithLocal(TestHost.Chassis);
            var discovery = host.Container.GetExportedValue<INetworkHardwareDiscovery>();
            // The address matches the local chassis in TestHost.Chassis, so discovery resolves it
            // without asking a remote system.
            var found = await discovery.GetHardwareAtAddressAsync("127.0.0.2", "admin", "secret");
            var chassis = (Process)Assert.Single(await discovery.AddHardwareToSystemAsync("s1", found, "admin", "secret"));
            // Refreshing the added process from the local resource bag is what makes
            // SupportWebServer read true; the pane assertions below depend on it.
            host.Services.GetService<SystemApiResourceChangeService>(SlscChassisKind.Name)
                .UpdateContent(host.LocalHardware, chassis, host.LocalHardware.Resources.Single().Bag, new DiscoveryModificationContext());
            Assert.True(chassis.CheckValueIsTrue(SlscSymbols.SupportWebServer));

            var pane = Pane(host, chassis);
            Assert.Equal(new[] { "Slsc Settings", "Advanced", "User Comments" }, pane.Select(i => i.Command.LabelTitle));
            Assert.Equal(new[] { "configuration pane wrap panel", "configuration pane wrap panel, collapsed", "button" }, pane.Select(i => i.Visual));
            var toggle = Assert.Single(pane[0].Children);
            Assert.Equal(("Start Web Server", "configuration pane check box"), (toggle.Command.LabelTitle, toggle.Visual));
            var permissions = Assert.Single(pane[1].Children).Command;
            Assert.Equal("Username and Password...", permissions.LabelTitle);
            Assert.NotEmpty(((ContentCommand)permissions).LargeImage);

            // Before the toggle runs, the command is enabled but unchecked because the chassis bag
            // stores the enable flag as false.
            Assert.Equal((true, false), (toggle.Command.IsEnabled(chassis, _site), toggle.Command.IsChecked(chassis)));
            toggle.Command.Execute(chassis, _site);
            Assert.True(chassis.CheckValueIsTrue(SlscSymbols.EnableWebServer));

            // Describes the toggle's effect as a Modify of EnableWebServer from false to true on
            // system s1, which the chassis was added to above.
            var modify = ResourceChangeDescriptor.CreateBuilder()
                .WithMode(ResourceChangeMode.Modify)
                .WithCatalogInfo(Slsc12001ChassisCatalogItem.Name, host.Catalog)
                .WithSymbolValueChange(SlscSymbols.EnableWebServer, false, true)
                .Build();
            Assert.False((await host.DeploymentManager.DeployResourceChangesAsync("s1", modify, ResourceDependencyMode.AllowDependenciesToChange)).Failed);
            var bag = host.DeploymentManager.DeployedBags["s1"];
            Assert.Equal(true, bag[EnableWebServer]);
            // Reading fresh content from the deployed bag shows that the raw tag maps back to the
            // EnableWebServer symbol.
            Assert.True(ReadContent(host, Slsc12001ChassisCatalogItem.Name, bag).CheckValueIsTrue(SlscSymbols.EnableWebServer));

            permissions.Execute(chassis, _site);
            Assert.Equal(new Uri("http://127.0.0.2/web-config/users"), LaunchWebBrowserHelpers.LaunchedAddresses.Last());
        }

        [Fact]
        public void ChassisCommandsFollowTheirContent()
        {
            var host = TestHost.CreateWithLocal();
            var content = host.Catalog.Build(Slsc12001ChassisCatalogItem.Name);
            var pane = Pane(host, content);
            var toggle = pane[0].Children[0].Command;
            var permissions = pane[1].Children[0].Command;

            // With support set but no enable value, the toggle stays disabled; once both are true
            // it is enabled and checked, and clearing support disables it again.
            content.SetValue(SlscSymbols.SupportWebServer, true);
            Assert.False(toggle.IsEnabled(content, _site));
            content.SetValue(SlscSymbols.EnableWebServer, true);
            Assert.Equal((true, true), (toggle.IsEnabled(content, _site), toggle.IsChecked(content)));
            content.SetValue(SlscSymbols.SupportWebServer, false);
            Assert.False(toggle.IsEnabled(content, _site));

            content.SetValue(DiscoverySymbols.ConnectionHostname, "chassis-one");
            // A hostname alone does not enable the permissions command on content that is not
            // discovery content.
            Assert.False(permissions.IsEnabled(content, _site));
            content.IsDiscoveryContent = true;
            // Even discovery content is disabled while the edit site reports an operation in
            // progress.
            Assert.False(permissions.IsEnabled(content, new DocumentEditSite { IsOperationInProgress = true }));
            permissions.Execute(content, _site);
            Assert.Equal(new Uri("http://chassis-one/web-config/users"), LaunchWebBrowserHelpers.LaunchedAddresses.Last());
            // Once an IP address is present, it is used in place of the hostname, and the IPv6
            // form is bracketed in the launched Uri.
            content.SetValue(DiscoverySymbols.ConnectionIPAddress, IPAddress.IPv6Loopback.ToReadOnlyList());
            permissions.Execute(content, _site);
            Assert.Equal(new Uri("http://[::1]/web-config/users"), LaunchWebBrowserHelpers.LaunchedAddresses.Last());

            var noAddress = host.Catalog.Build(Slsc12001ChassisCatalogItem.Name);
            noAddress.IsDiscoveryContent = true;
            // With neither address nor hostname, Execute launches nothing; the count is compared
            // because the static list still holds entries from earlier calls.
            var launched = LaunchWebBrowserHelpers.LaunchedAddresses.Count;
            permissions.Execute(noAddress, _site);
            Assert.Equal(launched, LaunchWebBrowserHelpers.LaunchedAddresses.Count);
        }

        [Fact]
        public async Task ModulePaneShowsStatusAndModulesRefuseDeployment()
        {
            // The appended ModelNumber makes this a known module, and the two support tags are
            // expected back as 3 and 1 on the content symbols.
            var host = TestHost.CreateWithLocal(Module("m1", ", \"ModelNumber\": 4098, \"SupportSelfTestModes\": 3, \"SupportDeviceResetModes\": 1"));
            var module = ReadContent(host, Slsc12201ModuleCatalogItem.Name, host.LocalHardware.Resources.Single().Bag);

            // The non-short-circuit & makes both TryGetValue calls run, so both out variables are
            // definitely assigned for the next assertion.
            Assert.True(module.TryGetValue(DiscoverySymbols.SupportedSelfTestModes, out var selfTest) & module.TryGetValue(DiscoverySymbols.SupportedResetModes, out var reset));
            Assert.Equal((3, 1), (selfTest, reset));
            Assert.Equal("Status", Assert.Single(Pane(host, module)).Command.LabelTitle);

            var change = ResourceChangeDescriptor.CreateBuilder().WithMode(ResourceChangeMode.CreateOrChangeExisting).WithCatalogInfo(Slsc12201ModuleCatalogItem.Name, host.Catalog).Build();
            // A module change on its own is expected to fail deployment.
            Assert.True((await host.DeploymentManager.DeployResourceChangesAsync("s1", change, ResourceDependencyMode.AllowDependenciesToChange)).Failed);
        }

        [Fact]
        public void ConnectionStatusFollowsTheChassis()
        {
            // Resources are returned in file order: chassis-1 with the tag that DiscoveryTests
            // names AddedToLocalConfiguration, chassis-2 without it, m1 under chassis-1, m2 under
            // chassis-2, and m3 with no parent.
            var host = TestHost.CreateWithLocal(
                Resource("chassis-1", "\"ItemIsChassis\": true, \"0x21000000\": true"),
                Resource("chassis-2", "\"ItemIsChassis\": true"),
                Module("m1"),
                Resource("m2", "", "chassis-2"),
                Resource("m3", ""));

            var statuses = host.LocalHardware.Resources.Select(r => host.GetStatusService(r.Bag).GetResourceConnectionStatus(host.LocalHardware, r));
            // Each module takes the status of its chassis: m1 under the connected chassis-1 is
            // Connected, m2 under chassis-2 is Other, and parentless m3 is Other.
            Assert.Equal(new[] { ResourceConnectionStatus.Connected, ResourceConnectionStatus.Other, ResourceConnectionStatus.Connected, ResourceConnectionStatus.Other, ResourceConnectionStatus.Other }, statuses);
        }

        [Fact]
        public void GenericModuleContentOnlyForUnknownPresentSlscModulesInASlot()
        {
            // Each module after "generic" breaks one condition: a known model number, a different
            // bus type, another expert listed first, slot zero, or not present.
            var host = TestHost.CreateWithLocal(
                Module("generic"),
                Module("known", ", \"ModelNumber\": 4098"),
                Module("off-backplane", ", \"ConnectsToBusType\": 6"),
                Module("other-expert-first", experts: "\"other\", \"slsc\""),
                Module("slot-zero", ", \"SlotNumber\": 0"),
                Module("absent", present: false));
            var context = new DiscoveryCreationContext(host.Catalog);

            foreach (var resource in host.LocalHardware.Resources)
            {
                foreach (var service in host.GetDiscoveryCreationServices(resource.Bag))
                {
                    service.CreateContentForResource(host.LocalHardware, resource, context);
                }
            }

            // Only the unmodified module yields content, named after its resource id and of the
            // generic module kind.
            var created = Assert.Single(context.Created);
            Assert.Equal(("generic", SlscModuleKind.Name, "Slsc Generic Module"), (created.Name, created.Kind, created.DisplayName));
        }
    }
}

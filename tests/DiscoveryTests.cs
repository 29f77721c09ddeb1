/*
 * Tests for INetworkHardwareDiscovery over the hardware that TestHost loads. They cover a live
 * list of local chassis that follows resource changes while subscribed, and address lookup that
 * matches local chassis by IP, alias or hostname before any remote system is asked. Remote lookups
 * are checked with their credential and not-found errors. Adding hardware is checked through the
 * deployed bag, along with the refusal of already-added or unsupported hardware.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using NationalInstruments.Shell;
using NationalInstruments.Slsc.SystemDesign.SystemModel;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemManagement;
using Xunit;

namespace Slsc.SystemDesign.Tests
{
    public class DiscoveryTests
    {
        /// <summary>
        /// The same tag id marks a resource as already added; discovery listings and registration
        /// state both react to it.
        /// </summary>
        private static readonly AttributeTag AddedToLocalConfiguration = new AttributeTag(0x21000000, PropertyType.BOOL);

        /// <summary>
        /// Two remote systems are defined. Only the first lists a services entry and a
        /// DriverUserAlias0; the test expects the second to be reported as not found even with
        /// correct credentials.
        /// </summary>
        private const string Remote = """
            "remote": [ { "address": "127.0.0.3", "username": "admin", "password": "secret", "resources": [
              { "id": "r1", "experts": ["slsc"], "services": ["PersistentPropertyStorage"], "present": true,
                "tags": { "SystemDeviceClass": "SLSC", "ModelNumber": 30890, "DriverUserAlias0": "remote" } } ] },
              { "address": "127.0.0.5", "username": "admin", "password": "secret", "resources": [
              { "id": "r2", "experts": ["slsc"], "present": true, "tags": { "SystemDeviceClass": "SLSC", "ModelNumber": 30890 } } ] } ]
            """;

        /// <summary>
        /// Every chassis gets ItemIsChassis and an alias of its id plus .local; the tests expect
        /// the listed display name without that suffix.
        /// </summary>
        private static string Chassis(string id, string tags, string experts = "\"slsc\"", bool present = true)
            => $$"""{ "id": "{{id}}", "experts": [{{experts}}], "present": {{(present ? "true" : "false")}}, "tags": { "ItemIsChassis": true, "DriverUserAlias0": "{{id}}.local"{{tags}} } }""";

        private static INetworkHardwareDiscovery Discovery(PluginHost host) => host.Container.GetExportedValue<INetworkHardwareDiscovery>();

        [Fact]
        public void DiscoveryListsPresentChassisNotYetAddedAndFollowsUpdates()
        {
            // Only c1 qualifies for the list: c2 is already added, c3 is absent, d1 belongs to
            // another expert, and m1 is not a chassis.
            var host = TestHost.CreateWithLocal(
                Chassis("c1", ""),
                Chassis("c2", ", \"0x21000000\": true"),
                Chassis("c3", "", present: false),
                Chassis("d1", "", "\"nidaqmx\""),
                """{ "id": "m1", "experts": ["slsc"], "present": true, "tags": {} }""");
            var discovery = Discovery(host);
            string Listed() => string.Join(" ", discovery.DiscoveredHardware.Select(h => h.DisplayName));

            // The list is only populated after subscribing; AddLocal, Change and Remove below are
            // then reflected at once.
            discovery.SubscribeToDiscoveryEvents();
            Assert.Equal("c1", Listed());

            TestHost.AddLocal(host, Chassis("c4", ", \"TcpAddrIP0\": \"127.0.0.4\""));
            Assert.Equal("c1 c4", Listed());
            // The connection address of a listed chassis comes from its TcpAddrIP0 tag.
            Assert.Equal("127.0.0.4", discovery.DiscoveredHardware[1].NetworkConnectionAddress);
            host.LocalHardware.Change("c4", bag => bag.SetProperty(AttributeTag.DriverUserAlias0, "renamed", false));
            Assert.Equal("c1 renamed", Listed());
            // Marking c1 as added drops it from the list, and clearing the mark brings it back.
            host.LocalHardware.Change("c1", bag => bag.SetProperty(AddedToLocalConfiguration, true, false));
            Assert.Equal("renamed", Listed());
            host.LocalHardware.Remove("c4");
            Assert.Equal("", Listed());

            host.LocalHardware.Change("c1", bag => bag.SetProperty(AddedToLocalConfiguration, false, false));
            Assert.Equal("c1", Listed());
            // Unsubscribing empties the list and stops updates, so the later rename is not picked
            // up.
            discovery.UnsubscribeFromDiscoveryEvents();
            Assert.Empty(discovery.DiscoveredHardware);
            host.LocalHardware.Change("c1", bag => bag.SetProperty(AttributeTag.DriverUserAlias0, "again", false));
            Assert.Empty(discovery.DiscoveredHardware);
        }

        [Theory]
        [InlineData("127.0.0.2")]
        [InlineData("CHASSIS-One.local")]
        [InlineData("chassis-one")]
        public async Task FindsLocalChassisByAddressWithoutAskingTheRemoteSystem(string address)
        {
            // The second chassis carries the added tag, so looking it up by its address reports
            // AlreadyAdded.
            var host = TestHost.CreateWithLocal(TestHost.Chassis, Chassis("c2", ", \"TcpAddrIP0\": \"127.0.0.4\", \"0x21000000\": true"));

            // The deliberately wrong credentials still succeed, because all three address forms,
            // including a mixed-case alias, match the local chassis without a remote query. The
            // found item echoes the address exactly as it was typed.
            var found = Assert.Single(await Discovery(host).GetHardwareAtAddressAsync(address, "nobody", "nothing"));
            Assert.Equal(("chassis-one", "S1", address, RegistrationState.NotAdded), (found.DisplayName, found.SerialNumber, found.NetworkConnectionAddress, found.RegistrationState));
            // The hardware identifier must map back to the 12001 chassis catalog item for the add
            // step to build the right content.
            Assert.True(host.IdentifierMap.TryGetCatalogItemName(found.HardwareIdentifier, out var item));
            Assert.Equal(Slsc12001ChassisCatalogItem.Name, item);

            var added = Assert.Single(await Discovery(host).GetHardwareAtAddressAsync("127.0.0.4", "nobody", "nothing"));
            Assert.Equal(RegistrationState.AlreadyAdded, added.RegistrationState);
        }

        [Fact]
        public async Task FindsRemoteChassisWithItsCredentials()
        {
            var host = TestHost.Create($$"""{ "local": [ {{TestHost.Chassis}} ], {{Remote}} }""");
            var discovery = Discovery(host);

            var found = Assert.Single(await discovery.GetHardwareAtAddressAsync("127.0.0.3", "admin", "secret"));
            Assert.Equal(("remote", RegistrationState.NotAdded), (found.DisplayName, found.RegistrationState));

            // A wrong password surfaces as InvalidCredentialsRegistrationException around an
            // UnauthorizedAccessException. An address with no system surfaces as
            // AvailableHardwareNotFoundException around a SysApiException.
            var wrong = await Assert.ThrowsAsync<InvalidCredentialsRegistrationException>(() => discovery.GetHardwareAtAddressAsync("127.0.0.3", "admin", "wrong"));
            Assert.IsType<UnauthorizedAccessException>(wrong.InnerException);
            var none = await Assert.ThrowsAsync<AvailableHardwareNotFoundException>(() => discovery.GetHardwareAtAddressAsync("127.0.0.9", "admin", "secret"));
            Assert.IsType<SysApiException>(none.InnerException);
            await Assert.ThrowsAsync<AvailableHardwareNotFoundException>(() => discovery.GetHardwareAtAddressAsync("127.0.0.5", "admin", "secret"));
        }

        [Fact]
        public async Task AddingDeploysTheChassisWithCredentialsAndAddress()
        {
            var host = TestHost.CreateWithLocal(TestHost.Chassis);
            var discovery = Discovery(host);

            var byIp = await discovery.GetHardwareAtAddressAsync("127.0.0.2", "admin", "secret");
            var process = Assert.Single(await discovery.AddHardwareToSystemAsync("s1", byIp, "admin", "secret"));
            var bag = host.DeploymentManager.DeployedBags["s1"];
            Assert.Equal(Slsc12001ChassisCatalogItem.Name.LocalName, process.Name);
            // The connection address is kept on the process, but the password symbol is not.
            Assert.True(process.TryGetValue(NationalInstruments.SystemManagement.DiscoverySymbols.ConnectionIPAddress, out var addresses));
            Assert.Equal(IPAddress.Parse("127.0.0.2"), Assert.Single(addresses));
            Assert.False(process.TryGetValue(SlscSymbols.Password, out _));
            // In the deployed bag, the two credential tags hold the username and then the
            // password, and there is one TCP address. Hostname, model, vendor and bus tags stay
            // null.
            Assert.Equal(
                new object[] { "slsc", "admin", "secret", 1, "127.0.0.2", null, null, null, null, null, null },
                new[] { AttributeTag.DriverProgName0, new AttributeTag(0x21001000, PropertyType.STRING), new AttributeTag(0x21002000, PropertyType.STRING), AttributeTag.TcpNumberOfAddr, AttributeTag.TcpAddrIP0, AttributeTag.TcpPrimaryHostname, AttributeTag.ModelName, AttributeTag.ModelNumber, AttributeTag.VendorName, AttributeTag.VendorNumber, AttributeTag.ConnectsToBusType }.Select(t => bag[t]));

            var byHostname = await discovery.GetHardwareAtAddressAsync("chassis-one", "admin", "secret");
            await discovery.AddHardwareToSystemAsync("s2", byHostname, "admin", "secret");
            // Adding by hostname stores the primary hostname and leaves the IP tag null.
            Assert.Equal(("chassis-one", null), (host.DeploymentManager.DeployedBags["s2"][AttributeTag.TcpPrimaryHostname], host.DeploymentManager.DeployedBags["s2"][AttributeTag.TcpAddrIP0]));

            // A Create whose password symbol changes to empty still deploys, and both credential
            // tags come out as empty strings.
            var withoutCredentials = ResourceChangeDescriptor.CreateBuilder()
                .WithMode(ResourceChangeMode.Create)
                .WithCatalogInfo(Slsc12001ChassisCatalogItem.Name, host.Catalog)
                .WithSymbolValueChange(SlscSymbols.Password, string.Empty, null)
                .Build();
            Assert.False((await host.DeploymentManager.DeployResourceChangesAsync("s3", withoutCredentials, ResourceDependencyMode.AllowDependenciesToChange)).Failed);
            Assert.Equal(("", ""), (host.DeploymentManager.DeployedBags["s3"][new AttributeTag(0x21001000, PropertyType.STRING)], host.DeploymentManager.DeployedBags["s3"][new AttributeTag(0x21002000, PropertyType.STRING)]));
        }

        [Fact]
        public async Task AddingRefusesAddedOrUnknownHardware()
        {
            // c2 is already added; x1 has model number 1, which does not map to a supported
            // catalog item.
            var host = TestHost.CreateWithLocal(Chassis("c2", ", \"ModelNumber\": 30890, \"TcpAddrIP0\": \"127.0.0.4\", \"0x21000000\": true"), Chassis("x1", ", \"ModelNumber\": 1, \"TcpAddrIP0\": \"127.0.0.6\""));
            var discovery = Discovery(host);

            var added = await discovery.GetHardwareAtAddressAsync("127.0.0.4", "admin", "secret");
            // An already-added chassis is refused with a DeploymentException naming the chassis.
            var refused = await Assert.ThrowsAsync<DeploymentException>(() => discovery.AddHardwareToSystemAsync("s1", added, "admin", "secret"));
            Assert.Equal("An Slsc device by the name 'c2' already exists.", refused.Message);

            var unknown = await discovery.GetHardwareAtAddressAsync("127.0.0.6", "admin", "secret");
            // An unsupported model is refused with a NotSupportedException that names the address,
            // and neither attempt deploys a bag.
            var unsupported = await Assert.ThrowsAsync<NotSupportedException>(() => discovery.AddHardwareToSystemAsync("s1", unknown, "admin", "secret"));
            Assert.Contains("127.0.0.6", unsupported.Message);
            Assert.Empty(host.DeploymentManager.DeployedBags);
        }
    }
}

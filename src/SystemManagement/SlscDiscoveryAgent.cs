/*
 * Finds slsc chassis for the hardware-discovery list and adds a chosen chassis to a system.
 * Subscribing refreshes the local hardware manager and fills DiscoveredHardware with present,
 * not-yet-added slsc chassis. The manager's ResourcesUpdated event then keeps that list in step
 * until unsubscribing clears it. Lookup by address checks local property bags first and falls back
 * to a remote hardware manager built from the given credentials. Adding takes the first selected
 * entry, maps its hardware identifier to a catalog item and deploys a resource change carrying the
 * credentials and the connection address.
 */
using NationalInstruments.Core;
using NationalInstruments.Slsc.SystemDesign.Resources;
using NationalInstruments.Slsc.SystemDesign.SystemModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemModel;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace NationalInstruments.Slsc.SystemDesign.SystemManagement
{
    [Export(typeof(INetworkHardwareDiscovery))]
    [PartMetadata(
        "RequiredFeatureToggle",
        "Slsc.SystemDesign.FeatureToggle.SlscSupport")]
    public class SlscDiscoveryAgent : INetworkHardwareDiscovery
    {
        [ImportingConstructor]
        internal SlscDiscoveryAgent(
            ICatalog catalog,
            HardwareIdentifierToCatalogItemMap catalogItemMap,
            IDeploymentManager deploymentManager,
            IReadOnlyLocalHardwareManager localHardwareManager,
            IHardwareManagerFactory hardwareManagerFactory)
        {
            _catalog = catalog;
            _catalogItemMap = catalogItemMap;
            _deploymentManager = deploymentManager;
            _localHardwareManager = localHardwareManager;
            _hardwareManagerFactory = hardwareManagerFactory;
        }

        /// <summary>
        /// Live list for the discovery UI; only subscribe, unsubscribe and the resource-update
        /// handler change it.
        /// </summary>
        public ObservableCollection<AvailableHardwareInfo> DiscoveredHardware { get; } = new ObservableCollection<AvailableHardwareInfo>();

        public bool SupportsAddToRemoteSystems => false;

        private IEnumerable<SystemApiResource> LocalDiscoveredButNotAddedChassisResources
            => _localHardwareManager.Resources.Where(IsBagLocalDiscoveredButNotAddedChassis);

        public bool CanForgetHardware(AvailableHardwareInfo hardware)
            => false;

        public Task ForgetHardwareAsync(AvailableHardwareInfo hardware)
            => throw new NotSupportedException();

        public void SubscribeToDiscoveryEvents()
        {
            // The returned task is not awaited, so callers return before the refresh finishes.
            SubscribeToDiscoveryEventsAsync().IgnoreAwait();
        }

        internal async Task SubscribeToDiscoveryEventsAsync()
        {
            // Clearing before the refresh keeps a repeated subscribe from leaving duplicate
            // entries; a subscription that is ended or replaced during the refresh stops there.
            var subscription = _subscription = new object();
            DiscoveredHardware.Clear();
            await _localHardwareManager.RefreshAllAsync();
            if (subscription != _subscription)
            {
                return;
            }

            var slscBags = LocalDiscoveredButNotAddedChassisResources.Select(CreateAvailableHardwareInfo);
            DiscoveredHardware.AddRange(slscBags);
            // The handler is attached after the initial fill, so it only patches a list that
            // already reflects the refreshed resources.
            _localHardwareManager.ResourcesUpdated += HardwareManager_ResourcesUpdated;
        }

        /// <summary>
        /// Patches DiscoveredHardware in place. Each added or changed slsc resource either replaces
        /// its entry at the same index, is appended, or has its entry removed once it no longer
        /// qualifies, for example after it is marked as added to the local configuration. Removed
        /// resources are then dropped by ResourceId.
        /// </summary>
        private void HardwareManager_ResourcesUpdated(object sender, HardwareManagerUpdateEventArgs e)
        {
            foreach (var bagResource in e.AddedResources.Concat(e.ChangedResources).Where(r => r.Bag.HasExpert("slsc")))
            {
                var existingResourceIndex = FindAssociatedDiscoveredInfoIndex(bagResource);
                if (IsBagLocalDiscoveredButNotAddedChassis(bagResource))
                {
                    var info = CreateAvailableHardwareInfo(bagResource);
                    if (existingResourceIndex != -1)
                    {
                        DiscoveredHardware[existingResourceIndex] = info;
                    }
                    else
                    {
                        DiscoveredHardware.Add(info);
                    }
                }
                else if (existingResourceIndex != -1)
                {
                    DiscoveredHardware.RemoveAt(existingResourceIndex);
                }
            }

            // This runs after the loop, so a resource reported as both changed and removed in one
            // event ends up absent from the list.
            DiscoveredHardware.RemoveWhere(h => e.RemovedResources.Any(r => ResourceMatchesInfo(r, h)));
        }

        public void UnsubscribeFromDiscoveryEvents()
        {
            // Clearing the token first makes any subscribe still awaiting its refresh stop before
            // it fills the list or attaches the handler.
            _subscription = null;
            _localHardwareManager.ResourcesUpdated -= HardwareManager_ResourcesUpdated;
            DiscoveredHardware.Clear();
        }

        /// <summary>
        /// Builds a NotAdded entry that keeps the resource, so later updates can match the entry by
        /// ResourceId.
        /// </summary>
        private AvailableHardwareInfo CreateAvailableHardwareInfo(SystemApiResource resource)
        {
            var bag = resource.Bag;
            var hardwareIdentifier = bag.GetHardwareIdentifier();
            var serialNumber = bag.GetPropertyOrDefault<string>(AttributeTag.SerialNumber, string.Empty);
            var systemUserComment = bag.GetPropertyOrDefault<string>(AttributeTag.SystemUserComment, string.Empty);
            var networkConnectionAddress = bag.GetPropertyOrDefault<string>(AttributeTag.TcpAddrIP0, string.Empty);
            // The first IP address is preferred. When it is missing or empty the primary hostname
            // is used, and a bag with neither gives an empty address.
            networkConnectionAddress = string.IsNullOrEmpty(networkConnectionAddress)
                ? bag.GetPropertyOrDefault<string>(AttributeTag.TcpPrimaryHostname, string.Empty)
                : networkConnectionAddress;

            var info = new AvailableHardwareInfo(
                hardware: hardwareIdentifier,
                serialNumber: serialNumber,
                displayName: GetDisplayName(bag),
                systemUserComment: systemUserComment,
                discoveryEventComment: string.Empty,
                networkConnectionAddress: networkConnectionAddress,
                resource: resource,
                registered: RegistrationState.NotAdded,
                registrationComment: string.Empty);

            return info;
        }

        /// <summary>
        /// Pairs each entry with its position and returns the first index whose resource has the
        /// same ResourceId. It returns -1 when none matches, which the update handler reads as
        /// "append".
        /// </summary>
        private int FindAssociatedDiscoveredInfoIndex(SystemApiResource bagResource)
            => DiscoveredHardware
            .Select((h, i) => (Info: h, Index: i))
            .Where(x => ResourceMatchesInfo(bagResource, x.Info))
            .Select(x => x.Index)
            .FirstOrDefault(-1);

        private bool ResourceMatchesInfo(SystemApiResource resource, AvailableHardwareInfo info)
        {
            var infoResource = info.Resource as SystemApiResource;
            return resource?.ResourceId == infoResource?.ResourceId;
        }

        /// <summary>
        /// Looks up one chassis by address. A matching local bag marked as added yields
        /// AlreadyAdded, and a local bag that is not added yields NotAdded. The remote device is
        /// queried only when no local bag matches, and finding no bag anywhere throws
        /// AvailableHardwareNotFoundException. The result holds exactly one entry with no resource
        /// attached.
        /// </summary>
        public async Task<IEnumerable<AvailableHardwareInfo>> GetHardwareAtAddressAsync(string systemAddress, string userName, string password)
        {
            // An address that parses as an IP address is matched against the IP tag, and any other
            // address against the hostname tag.
            var tagFromHost = IPAddress.TryParse(systemAddress, out _) ? AttributeTag.TcpAddrIP0 : AttributeTag.TcpPrimaryHostname;

            var sourceBag = FindSlscBagOnLocalSystem(systemAddress, tagFromHost);
            var registrationState = RegistrationState.NotAdded;
            if (sourceBag != null && sourceBag.GetPropertyOrDefault(SlscAttributeTags.AddedToLocalConfiguration, false))
            {
                registrationState = RegistrationState.AlreadyAdded;
            }
            else if (sourceBag == null)
            {
                sourceBag = await FindSlscBagOnRemoteDeviceAsync(systemAddress, userName, password);
            }

            if (sourceBag == null)
            {
                throw new AvailableHardwareNotFoundException();
            }

            // The identifier is assembled from the bag's model name and model number, with zero
            // when the number is missing; the remaining arguments are fixed values.
            var hardwareIdentifier = new HardwareIdentifier(
                "National Instruments",
                sourceBag.GetPropertyOrDefault<string>(AttributeTag.ModelName, string.Empty),
                6,
                4243,
                sourceBag.GetPropertyOrDefault<int>(AttributeTag.ModelNumber, 0));
            var serialNumber = sourceBag.GetPropertyOrDefault<string>(AttributeTag.SerialNumber, string.Empty);
            var displayName = GetDisplayName(sourceBag);
            var systemUserComment = sourceBag.GetPropertyOrDefault<string>(AttributeTag.SystemUserComment, string.Empty);
            var calMiscComments = sourceBag.GetPropertyOrDefault<string>(AttributeTag.CalMiscComments, string.Empty);
            var discoveryEventComment = string.Empty;

            // Positionally, calMiscComments fills the discovery-event comment and the empty
            // discoveryEventComment fills the registration comment; the address is kept exactly as
            // typed.
            var discoveredInfo = new AvailableHardwareInfo(
                hardwareIdentifier,
                serialNumber,
                displayName,
                systemUserComment,
                calMiscComments,
                systemAddress,
                null,
                registrationState,
                discoveryEventComment);

            return new[] { discoveredInfo };
        }

        /// <summary>
        /// Only the first entry of hardware is used, and an empty sequence throws from First. An
        /// entry marked AlreadyAdded is rejected before anything is deployed.
        /// </summary>
        public async Task<IEnumerable<IProcess>> AddHardwareToSystemAsync(
            string persistentSystemId,
            IEnumerable<AvailableHardwareInfo> hardware,
            string userName,
            string password)
        {
            var selectedHardware = hardware.First();
            if (selectedHardware.RegistrationState == RegistrationState.AlreadyAdded)
            {
                throw new DeploymentException(string.Format(CultureInfo.CurrentCulture, LocalizedStrings.DeviceAlreadyAdded, selectedHardware.DisplayName));
            }

            var catalogEntry = GetCatalogItemNameFromHardwareInfo(selectedHardware);

            // The change is built in CreateOrChangeExisting mode against the mapped catalog item,
            // with username and password set as symbol values whose old value is empty.
            var changeDescriptorBuilder =
                ResourceChangeDescriptor.CreateBuilder()
                    .WithMode(ResourceChangeMode.CreateOrChangeExisting)
                    .WithCatalogInfo(catalogEntry, _catalog)
                    .WithSymbolValueChange(SlscSymbols.Username, string.Empty, userName)
                    .WithSymbolValueChange(SlscSymbols.Password, string.Empty, password);

            // An address that parses as IP is stored as the connection IP symbol in list form.
            // Anything else, including a hostname or an empty string, is stored as the connection
            // hostname.
            if (IPAddress.TryParse(selectedHardware.NetworkConnectionAddress, out var parsedAddress))
            {
                changeDescriptorBuilder.WithSymbolValueChange(
                    DiscoverySymbols.ConnectionIPAddress,
                    null,
                    parsedAddress.ToReadOnlyList());
            }
            else
            {
                changeDescriptorBuilder.WithSymbolValueChange(
                    DiscoverySymbols.ConnectionHostname,
                    null,
                    selectedHardware.NetworkConnectionAddress);
            }

            var changeDescriptor = changeDescriptorBuilder.Build();

            var deploymentResult = await _deploymentManager.DeployResourceChangesAsync(
                persistentSystemId,
                changeDescriptor,
                ResourceDependencyMode.AllowDependenciesToChange);
            // A failed result is raised as a DeploymentException built from that result; on
            // success the processes for the added hardware are returned.
            if (deploymentResult.Failed)
            {
                throw new DeploymentException(deploymentResult);
            }

            return deploymentResult.HardwareAdded;
        }

        /// <summary>
        /// Both sides drop a trailing .local and are compared ordinally, ignoring case, so
        /// "ABC.local" in a bag matches a typed "abc". Only bags with the slsc expert are searched,
        /// and null comes back when none match.
        /// </summary>
        private IReadOnlyPropertyBag FindSlscBagOnLocalSystem(string systemAddress, AttributeTag tagToCheck)
        {
            string systemAddressToCheck = GetHostNameWithoutLocalSuffix(systemAddress);
            return _localHardwareManager.PropertyBags
                .Where(bag => bag.HasExpert("slsc"))
                .FirstOrDefault(bag =>
                {
                    string bagHost = bag.GetPropertyOrDefault<string>(tagToCheck, string.Empty);
                    string bagHostToCheck = GetHostNameWithoutLocalSuffix(bagHost);
                    return bagHostToCheck.Equals(systemAddressToCheck, StringComparison.OrdinalIgnoreCase);
                });
        }

        private async Task<IReadOnlyPropertyBag> FindSlscBagOnRemoteDeviceAsync(
            string systemAddress,
            string username,
            string password)
        {
            var remoteSystemAccessInformation = new SimpleRemoteSystemAccessInformation(
                systemAddress,
                username,
                password,
                RemoteSystemAccessIdentifier.NoSystem);

            // The remote manager is disposed when the block exits. System API failures become
            // AvailableHardwareNotFoundException and unauthorized access becomes
            // InvalidCredentialsRegistrationException. If no matching bag is found, null is
            // returned and the caller turns it into not-found.
            try
            {
                using var remoteManager = await _hardwareManagerFactory.CreateRemoteHardwareManagerAsync(remoteSystemAccessInformation);
                await remoteManager.RefreshAllAsync();
                var sourceBag = remoteManager.PropertyBags.FirstOrDefault(IsRemoteBagSlscPropertyBag);
                return sourceBag;
            }
            catch (SysApiException exception)
            {
                throw new AvailableHardwareNotFoundException(string.Empty, exception);
            }
            catch (UnauthorizedAccessException exception)
            {
                throw new InvalidCredentialsRegistrationException(string.Empty, exception);
            }
        }

        private bool IsRemoteBagSlscPropertyBag(IReadOnlyPropertyBag propertyBag)
        {
            // A bag qualifies only if its device class equals the "SLSC" property and it offers
            // persistent property storage.
            var isSlscBag =
                propertyBag.GetPropertyOrDefault(AttributeTag.SystemDeviceClass, string.Empty) == new SysProperty("SLSC")
                && propertyBag.HasService(ServiceType.PersistentPropertyStorage);
                 
            return isSlscBag;
        }

        /// <summary>
        /// Uses the first driver user alias and trims a trailing .local. For example, "abc.local"
        /// (9 characters) keeps its first 3 characters, "abc". A missing alias gives an empty name.
        /// </summary>
        private static string GetDisplayName(IReadOnlyPropertyBag bag)
        {
            var displayName = bag.GetPropertyOrDefault<string>(AttributeTag.DriverUserAlias0, string.Empty);
            if (displayName.EndsWith(".local"))
            {
                displayName = displayName.Substring(0, displayName.Length - 6);
            }   
            return displayName;
        }

        private XName GetCatalogItemNameFromHardwareInfo(AvailableHardwareInfo hardwareInfo)
        {
            // Hardware with no mapped catalog item cannot be added; the error message names its
            // connection address.
            if (!_catalogItemMap.TryGetCatalogItemName(hardwareInfo.HardwareIdentifier, out var catalogEntry))
            {
                throw new NotSupportedException(string.Format(
                    CultureInfo.CurrentCulture,
                    LocalizedStrings.UnableToFindCatalogItemFromDevice,
                    hardwareInfo.NetworkConnectionAddress));
            }

            return catalogEntry;
        }

        private string GetHostNameWithoutLocalSuffix(string hostName)
        {
            const string localSuffix = ".local";
            if (!hostName.EndsWith(localSuffix))
            {
                return hostName;
            }

            return hostName.Substring(0, hostName.Length - localSuffix.Length);
        }

        /// <summary>
        /// A bag qualifies for the discovered list only if it has the slsc expert, is currently
        /// present, is a chassis and is not yet added to the local configuration. Missing flags
        /// read as false.
        /// </summary>
        private bool IsBagLocalDiscoveredButNotAddedChassis(SystemApiResource bagResource)
        {
            var bag = bagResource.Bag;

            return  bag.HasExpert("slsc")
                && bag.ItemPresentStatusMatches(IsPresentStatus.Present)
                && bag.GetPropertyOrDefault(AttributeTag.ItemIsChassis, false)
                && !bag.GetPropertyOrDefault(SlscAttributeTags.AddedToLocalConfiguration, false);
        }

        private readonly ICatalog _catalog;
        private readonly IDeploymentManager _deploymentManager;
        private readonly HardwareIdentifierToCatalogItemMap _catalogItemMap;
        private readonly IReadOnlyLocalHardwareManager _localHardwareManager;
        private readonly IHardwareManagerFactory _hardwareManagerFactory;
        /// <summary>
        /// Token for the current subscription, compared by reference after the refresh await; it is
        /// null after unsubscribing.
        /// </summary>
        private object _subscription;
    }
}

// Stand-in for the host's API: hardware identity, discovery, deployment, status and required software.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Linq;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemModel;

namespace NationalInstruments.SystemManagement
{
    public sealed class NetworkControllerKind : Kind
    {
        public static readonly KindName Name = KindName.Get("NetworkControllerKind", CatalogItemBuilder.HostNamespace);
    }

    public static class DiscoverySymbols
    {
        private static readonly XNamespace _xmlNamespace = CatalogItemBuilder.HostNamespace;

        public static readonly DynamicPropertySymbol<IReadOnlyList<IPAddress>> ConnectionIPAddress =
            DynamicPropertySymbol.CreateBuilder<IReadOnlyList<IPAddress>>("Discovery.ConnectionIPAddress", _xmlNamespace).ToSymbol();

        public static readonly DynamicPropertySymbol<string> ConnectionHostname =
            DynamicPropertySymbol.CreateBuilder<string>("Discovery.ConnectionHostname", _xmlNamespace).ToSymbol();

        public static readonly DynamicPropertySymbol<int> SupportedResetModes =
            DynamicPropertySymbol.CreateBuilder<int>("Discovery.SupportedResetModes", _xmlNamespace).ToSymbol();

        public static readonly DynamicPropertySymbol<int> SupportedSelfTestModes =
            DynamicPropertySymbol.CreateBuilder<int>("Discovery.SupportedSelfTestModes", _xmlNamespace).ToSymbol();
    }

    public enum HardwareDetection
    {
        Verified,
        VerifiedWithModel
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WithHardwareDetectionMetadataAttribute : Attribute
    {
        public WithHardwareDetectionMetadataAttribute(HardwareDetection detection)
        {
            Detection = detection;
        }

        public HardwareDetection Detection { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class WithHardwareIdentifierMetadataAttribute : Attribute
    {
        public WithHardwareIdentifierMetadataAttribute(int busType, int vendorNumber, int modelNumber)
            : this(null, null, busType, vendorNumber, modelNumber)
        {
        }

        public WithHardwareIdentifierMetadataAttribute(string vendorName, string modelName, int busType, int vendorNumber, int modelNumber)
        {
            Identifier = new HardwareIdentifier(vendorName, modelName, busType, vendorNumber, modelNumber);
        }

        public HardwareIdentifier Identifier { get; }
    }

    public sealed record HardwareIdentifier(string VendorName, string ModelName, int BusType, int VendorNumber, int ModelNumber);

    public static class HardwareIdentifierExtensions
    {
        /// <summary>
        /// The bag's identity, or null when it reports no model number.
        /// </summary>
        public static HardwareIdentifier GetHardwareIdentifier(this IReadOnlyPropertyBag bag)
            => bag[AttributeTag.ModelNumber] is int modelNumber
                ? new HardwareIdentifier(
                    bag.GetPropertyOrDefault<string>(AttributeTag.VendorName, null),
                    bag.GetPropertyOrDefault<string>(AttributeTag.ModelName, null),
                    bag.GetPropertyOrDefault(AttributeTag.ConnectsToBusType, 0),
                    bag.GetPropertyOrDefault(AttributeTag.VendorNumber, 0),
                    modelNumber)
                : null;
    }

    /// <summary>
    /// Maps hardware identifiers to catalog items by bus type, vendor number and model number.
    /// </summary>
    public class HardwareIdentifierToCatalogItemMap
    {
        private readonly List<(HardwareIdentifier Identifier, XName Item)> _entries;

        public HardwareIdentifierToCatalogItemMap(ICatalog catalog)
        {
            _entries = catalog.Items
                .SelectMany(i => i.Value.GetType().GetCustomAttributes(typeof(WithHardwareIdentifierMetadataAttribute), false)
                    .Select(a => (((WithHardwareIdentifierMetadataAttribute)a).Identifier, i.Key)))
                .ToList();
        }

        public bool TryGetCatalogItemName(HardwareIdentifier identifier, out XName catalogItemName)
        {
            catalogItemName = _entries
                .Where(e => e.Identifier.BusType == identifier.BusType
                    && e.Identifier.VendorNumber == identifier.VendorNumber
                    && e.Identifier.ModelNumber == identifier.ModelNumber)
                .Select(e => e.Item)
                .FirstOrDefault();
            return catalogItemName != null;
        }

        public HardwareIdentifier GetHardwareIdentifier(XName catalogItemName)
            => _entries.Where(e => e.Item == catalogItemName).Select(e => e.Identifier).FirstOrDefault();
    }

    public enum RegistrationState
    {
        NotAdded,
        AlreadyAdded
    }

    public class AvailableHardwareInfo
    {
        public AvailableHardwareInfo(
            HardwareIdentifier hardware,
            string serialNumber,
            string displayName,
            string systemUserComment,
            string discoveryEventComment,
            string networkConnectionAddress,
            object resource,
            RegistrationState registered,
            string registrationComment)
        {
            HardwareIdentifier = hardware;
            SerialNumber = serialNumber;
            DisplayName = displayName;
            NetworkConnectionAddress = networkConnectionAddress;
            Resource = resource;
            RegistrationState = registered;
        }

        public HardwareIdentifier HardwareIdentifier { get; }

        public string SerialNumber { get; }

        public string DisplayName { get; }

        public string NetworkConnectionAddress { get; }

        public object Resource { get; }

        public RegistrationState RegistrationState { get; }
    }

    public class AvailableHardwareNotFoundException : Exception
    {
        public AvailableHardwareNotFoundException() : base("No hardware was found at the address.")
        {
        }

        public AvailableHardwareNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class InvalidCredentialsRegistrationException : Exception
    {
        public InvalidCredentialsRegistrationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public interface IDiscoveryResource
    {
        string ResourceId { get; }
    }

    public sealed class HardwareManagerUpdateEventArgs : EventArgs
    {
        public HardwareManagerUpdateEventArgs(IEnumerable<SystemApiResource> added, IEnumerable<SystemApiResource> changed, IEnumerable<SystemApiResource> removed)
        {
            AddedResources = added;
            ChangedResources = changed;
            RemovedResources = removed;
        }

        public IEnumerable<SystemApiResource> AddedResources { get; }

        public IEnumerable<SystemApiResource> ChangedResources { get; }

        public IEnumerable<SystemApiResource> RemovedResources { get; }
    }

    public interface IReadOnlyHardwareManager
    {
        IEnumerable<IReadOnlyPropertyBag> PropertyBags { get; }

        Task RefreshAllAsync();
    }

    public interface IReadOnlyLocalHardwareManager : IReadOnlyHardwareManager
    {
        event EventHandler<HardwareManagerUpdateEventArgs> ResourcesUpdated;

        IEnumerable<SystemApiResource> Resources { get; }
    }

    public interface IRemoteHardwareManager : IReadOnlyHardwareManager, IDisposable
    {
    }

    public enum RemoteSystemAccessIdentifier
    {
        NoSystem
    }

    public sealed class SimpleRemoteSystemAccessInformation
    {
        public SimpleRemoteSystemAccessInformation(string address, string username, string password, RemoteSystemAccessIdentifier identifier)
        {
            Address = address;
            Username = username;
            Password = password;
        }

        public string Address { get; }

        public string Username { get; }

        public string Password { get; }
    }

    public interface IHardwareManagerFactory
    {
        Task<IRemoteHardwareManager> CreateRemoteHardwareManagerAsync(SimpleRemoteSystemAccessInformation accessInformation);
    }

    public interface INetworkHardwareDiscovery
    {
        ObservableCollection<AvailableHardwareInfo> DiscoveredHardware { get; }

        void SubscribeToDiscoveryEvents();

        void UnsubscribeFromDiscoveryEvents();

        Task<IEnumerable<AvailableHardwareInfo>> GetHardwareAtAddressAsync(string systemAddress, string userName, string password);

        Task<IEnumerable<IProcess>> AddHardwareToSystemAsync(string persistentSystemId, IEnumerable<AvailableHardwareInfo> hardware, string userName, string password);
    }

    public enum ResourceChangeMode
    {
        Create,
        Modify,
        CreateOrChangeExisting
    }

    public enum ResourceDependencyMode
    {
        AllowDependenciesToChange
    }

    public sealed class DynamicPropertySymbolValueDifference
    {
        public DynamicPropertySymbolValueDifference(DynamicPropertySymbol symbol, object originalValue, object targetValue)
        {
            Symbol = symbol;
            OriginalValue = originalValue;
            TargetValue = targetValue;
        }

        public DynamicPropertySymbol Symbol { get; }

        public object OriginalValue { get; }

        public object TargetValue { get; }
    }

    public sealed class ResourceChangeDescriptor
    {
        private ResourceChangeDescriptor(ResourceChangeMode mode, XName catalogItemName, IReadOnlyList<DynamicPropertySymbolValueDifference> symbolChanges)
        {
            Mode = mode;
            CatalogItemName = catalogItemName;
            SymbolChanges = symbolChanges;
        }

        public ResourceChangeMode Mode { get; }

        public XName CatalogItemName { get; }

        public IReadOnlyList<DynamicPropertySymbolValueDifference> SymbolChanges { get; }

        public static Builder CreateBuilder() => new Builder();

        public ResourceChangeDescriptor WithMode(ResourceChangeMode mode) => new ResourceChangeDescriptor(mode, CatalogItemName, SymbolChanges);

        public sealed class Builder
        {
            private readonly List<DynamicPropertySymbolValueDifference> _symbolChanges = new List<DynamicPropertySymbolValueDifference>();
            private ResourceChangeMode _mode;
            private XName _catalogItemName;

            public Builder WithMode(ResourceChangeMode mode)
            {
                _mode = mode;
                return this;
            }

            public Builder WithCatalogInfo(XName catalogItemName, ICatalog catalog)
            {
                _catalogItemName = catalogItemName;
                return this;
            }

            public Builder WithSymbolValueChange<T>(DynamicPropertySymbol<T> symbol, T originalValue, T targetValue)
            {
                _symbolChanges.Add(new DynamicPropertySymbolValueDifference(symbol, originalValue, targetValue));
                return this;
            }

            public ResourceChangeDescriptor Build() => new ResourceChangeDescriptor(_mode, _catalogItemName, _symbolChanges.ToList());
        }
    }

    public sealed class DeploymentResult
    {
        public DeploymentResult(IEnumerable<IProcess> hardwareAdded, string error)
        {
            HardwareAdded = hardwareAdded;
            Error = error;
        }

        public bool Failed => Error != null;

        public string Error { get; }

        public IEnumerable<IProcess> HardwareAdded { get; }
    }

    public class DeploymentException : Exception
    {
        public DeploymentException(string message) : base(message)
        {
        }

        public DeploymentException(DeploymentResult result) : base(result.Error)
        {
        }
    }

    public interface IDeploymentManager
    {
        Task<DeploymentResult> DeployResourceChangesAsync(string persistentSystemId, ResourceChangeDescriptor changeDescriptor, ResourceDependencyMode dependencyMode);
    }

    public enum ResourceConnectionStatus
    {
        Other,
        Connected
    }

    public abstract class ResourceStatusService<TBackEnd>
    {
        public abstract ResourceConnectionStatus GetResourceConnectionStatus(TBackEnd backEnd, IDiscoveryResource resource);
    }

    public abstract class NetworkResourceStatusService : ResourceStatusService<ISystemApiBackEnd>
    {
    }

    public interface IDiscoveryCreationContext
    {
        void CreateContentForResource(IDiscoveryResource resource, XName catalogItemName, string name);
    }

    public interface IDiscoveryCreationService<TBackEnd>
    {
        IEnumerable<string> SupportedTags { get; }

        void CreateContentForResource(TBackEnd backEnd, IDiscoveryResource resource, IDiscoveryCreationContext context);
    }

    [Flags]
    public enum PlatformSupportType
    {
        Windows = 1,
        LinuxRt32 = 2,
        LinuxRt64 = 4
    }

    public sealed class HardwareDriverPackageInfo
    {
        private HardwareDriverPackageInfo()
        {
        }

        public string Name { get; private set; }

        public string DisplayName { get; private set; }

        public bool IsRequired { get; private set; }

        public string MinimumRequiredVersion { get; private set; }

        public PlatformSupportType SupportedPlatforms { get; private set; }

        public static Builder CreateBuilder(string name, string displayName)
            => new Builder(new HardwareDriverPackageInfo { Name = name, DisplayName = displayName });

        public sealed class Builder
        {
            private readonly HardwareDriverPackageInfo _package;

            internal Builder(HardwareDriverPackageInfo package)
            {
                _package = package;
            }

            public Builder AsRequired(bool isRequired)
            {
                _package.IsRequired = isRequired;
                return this;
            }

            public Builder WithMinimumRequiredVersion(string version)
            {
                _package.MinimumRequiredVersion = version;
                return this;
            }

            public Builder WithSupportedPlatforms(PlatformSupportType platforms)
            {
                _package.SupportedPlatforms = platforms;
                return this;
            }

            public HardwareDriverPackageInfo Build() => _package;
        }
    }

    public abstract class RequiredSoftwareService
    {
        public abstract IEnumerable<HardwareDriverPackageInfo> GetRequiredSoftware(PlatformSupportType platform);
    }

    public class SimpleRequiredSoftwareService : RequiredSoftwareService
    {
        private readonly IReadOnlyList<HardwareDriverPackageInfo> _packages;

        public SimpleRequiredSoftwareService(IEnumerable<HardwareDriverPackageInfo> packages)
        {
            _packages = packages.ToList();
        }

        public override IEnumerable<HardwareDriverPackageInfo> GetRequiredSoftware(PlatformSupportType platform)
            => _packages.Where(p => p.SupportedPlatforms.HasFlag(platform));
    }
}

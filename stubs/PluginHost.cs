// Stand-in for the host's API: the part of the host program that loads the plug-in through MEF, hands it
// its own services and the hardware, and deploys resource changes.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.ReflectionModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using NationalInstruments.FeatureToggles;
using NationalInstruments.MetaDiagram.SourceModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Design;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.Core;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemModel;

namespace NationalInstruments.Shell
{
    public sealed class PluginHost
    {
        private readonly List<Type> _toggleProviders;

        /// <summary>
        /// Composes the plug-in's parts, leaving out those whose RequiredFeatureToggle is not on.
        /// </summary>
        public PluginHost(Assembly plugin)
        {
            var assemblyCatalog = new AssemblyCatalog(plugin);
            _toggleProviders = assemblyCatalog.Parts
                .Where(p => p.ExportDefinitions.Any(e => e.ContractName == ExportFeatureTogglesAttribute.FeatureTogglesContractName))
                .Select(p => ReflectionModelServices.GetPartType(p).Value)
                .ToList();
            Parts = assemblyCatalog.Filter(p => !p.Metadata.TryGetValue("RequiredFeatureToggle", out var toggle) || IsToggleOn((string)toggle));
            Container = new CompositionContainer(Parts);
            Catalog = new Catalog(Container.GetExportedValues<ICatalogItemExport>());
            IdentifierMap = new HardwareIdentifierToCatalogItemMap(Catalog);
            foreach (var builder in Container.GetExportedValues<IProcessServiceBuilder>())
            {
                builder.Build(Services);
            }

            DeploymentManager = new DeploymentManager(Catalog, IdentifierMap, Services, LocalHardware);
            var batch = new CompositionBatch();
            batch.AddExportedValue<ICatalog>(Catalog);
            batch.AddExportedValue(IdentifierMap);
            batch.AddExportedValue<IDeploymentManager>(DeploymentManager);
            batch.AddExportedValue<IReadOnlyLocalHardwareManager>(LocalHardware);
            batch.AddExportedValue<IHardwareManagerFactory>(RemoteHardware);
            Container.Compose(batch);
        }

        public FilteredCatalog Parts { get; }

        public CompositionContainer Container { get; }

        public Catalog Catalog { get; }

        public HardwareIdentifierToCatalogItemMap IdentifierMap { get; }

        public ProcessServiceRegistry Services { get; } = new ProcessServiceRegistry();

        public DeploymentManager DeploymentManager { get; }

        public LocalHardwareManager LocalHardware { get; } = new LocalHardwareManager();

        public RemoteHardwareManagerFactory RemoteHardware { get; } = new RemoteHardwareManagerFactory();

        public Palette Palette => new Palette(Container.GetExportedValues<object>(AddMetadataToCatalogAttribute.AddendumContractName));

        public bool IsToggleOn(string toggle) => _toggleProviders.Any(p => ExposeFeatureToggleAttribute.IsToggleOn(p, toggle));

        /// <summary>
        /// The status service bound by keyword to the first of the resource's experts that has one.
        /// </summary>
        public ResourceStatusService<ISystemApiBackEnd> GetStatusService(IReadOnlyPropertyBag bag)
            => bag.Experts
                .SelectMany(expert => Container.GetExports<ResourceStatusService<ISystemApiBackEnd>, IDictionary<string, object>>()
                    .Where(e => e.Metadata.TryGetValue("Keyword", out var keyword) && (string)keyword == expert))
                .Select(e => e.Value)
                .FirstOrDefault();

        /// <summary>
        /// The discovery creation services whose supported tags name one of the resource's experts.
        /// </summary>
        public IEnumerable<IDiscoveryCreationService<ISystemApiBackEnd>> GetDiscoveryCreationServices(IReadOnlyPropertyBag bag)
            => Container.GetExports<IDiscoveryCreationService<ISystemApiBackEnd>, IDictionary<string, object>>()
                .Where(e => e.Metadata.TryGetValue("SupportedTags", out var tags) && ((string[])tags).Any(bag.Experts.Contains))
                .Select(e => e.Value);
    }

    /// <summary>
    /// Creates content for a discovered resource from a catalog item.
    /// </summary>
    public sealed class DiscoveryCreationContext : IDiscoveryCreationContext
    {
        private readonly ICatalog _catalog;

        public DiscoveryCreationContext(ICatalog catalog)
        {
            _catalog = catalog;
        }

        public List<Process> Created { get; } = new List<Process>();

        public void CreateContentForResource(IDiscoveryResource resource, XName catalogItemName, string name)
        {
            var content = _catalog.Build(catalogItemName);
            content.Name = name;
            content.IsDiscoveryContent = true;
            Created.Add(content);
        }
    }

    /// <summary>
    /// Deploys a change through the resource change service registered for the item's kind, and
    /// keeps the deployed bag per system.
    /// </summary>
    public sealed class DeploymentManager : IDeploymentManager
    {
        private readonly ICatalog _catalog;
        private readonly HardwareIdentifierToCatalogItemMap _identifierMap;
        private readonly ProcessServiceRegistry _services;
        private readonly ISystemApiBackEnd _backEnd;

        public DeploymentManager(ICatalog catalog, HardwareIdentifierToCatalogItemMap identifierMap, ProcessServiceRegistry services, ISystemApiBackEnd backEnd)
        {
            _catalog = catalog;
            _identifierMap = identifierMap;
            _services = services;
            _backEnd = backEnd;
        }

        public Dictionary<string, PropertyBag> DeployedBags { get; } = new Dictionary<string, PropertyBag>();

        /// <summary>
        /// CreateOrChangeExisting is applied as a Create, which starts a bag from the item's hardware
        /// identifier; a Modify changes the system's deployed bag. A throwing or missing service fails.
        /// </summary>
        public Task<DeploymentResult> DeployResourceChangesAsync(string persistentSystemId, ResourceChangeDescriptor changeDescriptor, ResourceDependencyMode dependencyMode)
        {
            try
            {
                var content = _catalog.Build(changeDescriptor.CatalogItemName);
                var service = _services.GetService<SystemApiResourceChangeService>(content.Kind)
                    ?? throw new NotSupportedException($"No resource change service is registered for {content.Kind}.");
                var change = changeDescriptor.Mode == ResourceChangeMode.CreateOrChangeExisting ? changeDescriptor.WithMode(ResourceChangeMode.Create) : changeDescriptor;
                var bag = change.Mode == ResourceChangeMode.Create ? CreateBag(change.CatalogItemName) : DeployedBags[persistentSystemId];
                service.ApplyChange(_backEnd, change, bag, null);
                DeployedBags[persistentSystemId] = bag;
                foreach (var symbolChange in change.SymbolChanges.Where(c => !c.Symbol.IsTransientForDeployment))
                {
                    content.SetValueObject(symbolChange.Symbol, symbolChange.TargetValue);
                }

                content.IsDiscoveryContent = true;
                var added = change.Mode == ResourceChangeMode.Create ? new IProcess[] { content } : Array.Empty<IProcess>();
                return Task.FromResult(new DeploymentResult(added, null));
            }
            catch (Exception exception)
            {
                return Task.FromResult(new DeploymentResult(Array.Empty<IProcess>(), exception.Message));
            }
        }

        private PropertyBag CreateBag(XName catalogItemName)
        {
            var bag = new PropertyBag();
            var identifier = _identifierMap.GetHardwareIdentifier(catalogItemName);
            if (identifier != null)
            {
                bag.SetProperty(AttributeTag.VendorName, identifier.VendorName, false);
                bag.SetProperty(AttributeTag.ModelName, identifier.ModelName, false);
                bag.SetProperty(AttributeTag.ConnectsToBusType, identifier.BusType, false);
                bag.SetProperty(AttributeTag.VendorNumber, identifier.VendorNumber, false);
                bag.SetProperty(AttributeTag.ModelNumber, identifier.ModelNumber, false);
            }

            return bag;
        }
    }
}

// Stand-in for the host's API: the system model's kinds, slots and connectors, and the catalog
// that builds each exported catalog item into a process tree.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemModel
{
    public abstract class ChassisKind : Kind
    {
    }

    public abstract class ModuleKind : Kind
    {
    }

    public abstract class ConnectorPortKind : Kind
    {
    }

    public sealed class ConnectorKind : Kind
    {
        public static readonly KindName Name = KindName.Get("ConnectorKind", CatalogItemBuilder.HostNamespace);
    }

    /// <summary>
    /// A connector by name, and the connector catalog item it is or accepts.
    /// </summary>
    public class SlotConnectorInfo
    {
        public SlotConnectorInfo(string name, XName connectorCatalogItem)
        {
            Name = name;
            ConnectorCatalogItem = connectorCatalogItem;
        }

        public string Name { get; }

        public XName ConnectorCatalogItem { get; }
    }

    public interface IChassisHighLevelHelper
    {
        void AddSlot(IProcess chassis, string name, int index, IEnumerable<SlotConnectorInfo> connectors);
    }

    public interface IModuleHighLevelHelper
    {
        IProcess CreateRoot(KindName kind, string displayName, string localName);

        void AddModuleConnector(IProcess module, SlotConnectorInfo connector);
    }

    public interface IConnectorHighLevelHelper
    {
        IProcess CreateRoot(KindName kind, string localName);
    }

    /// <summary>
    /// Names the connector catalog item that a module plugs in with.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WithModuleMetadataAttribute : Attribute
    {
        public WithModuleMetadataAttribute(Type connectorItem)
        {
            ConnectorItem = connectorItem;
        }

        public Type ConnectorItem { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WithConnectorMetadataAttribute : Attribute
    {
        public WithConnectorMetadataAttribute(Type portKind)
        {
            PortKind = portKind;
        }

        public Type PortKind { get; }
    }

    public interface ICatalog
    {
        IReadOnlyDictionary<XName, ICatalogItemExport> Items { get; }

        /// <summary>
        /// Builds a new process tree of the named item.
        /// </summary>
        Process Build(XName name);
    }

    public sealed class Catalog : ICatalog
    {
        private readonly Dictionary<XName, ICatalogItemExport> _items = new Dictionary<XName, ICatalogItemExport>();

        /// <summary>
        /// Keys each item by its built root: XName.Get(local name, kind namespace).
        /// </summary>
        public Catalog(IEnumerable<ICatalogItemExport> items)
        {
            foreach (var item in items)
            {
                var root = BuildItem(item);
                _items[XName.Get(root.Name, root.Kind.NamespaceName)] = item;
            }
        }

        public IReadOnlyDictionary<XName, ICatalogItemExport> Items => _items;

        public Process Build(XName name) => BuildItem(_items[name]);

        /// <summary>
        /// True when the module item's WithModuleMetadata connector is the one the slot connector accepts.
        /// </summary>
        public bool Fits(XName module, Process slotConnector)
        {
            var connector = (WithModuleMetadataAttribute)Attribute.GetCustomAttribute(_items[module].GetType(), typeof(WithModuleMetadataAttribute));
            return connector != null
                && _items.Any(i => i.Value.GetType() == connector.ConnectorItem && i.Key == slotConnector.ConnectorItem);
        }

        private static Process BuildItem(ICatalogItemExport item)
        {
            var builder = new CatalogItemBuilder();
            item.Build(builder);
            return builder.Root;
        }
    }

    public sealed class CatalogItemBuilder : ICatalogItemBuilder, IChassisHighLevelHelper, IModuleHighLevelHelper, IConnectorHighLevelHelper
    {
        public const string HostNamespace = "urn:stand-in-host:SystemModel";

        public Process Root { get; private set; }

        public T GetHighLevelHelper<T>() => (T)(object)this;

        public IProcess BuildNetworkChassis(KindName kind, string displayName, string localName, bool isModular)
            => CreateRoot(kind, displayName, localName);

        public IProcess CreateSubprocess<TKind>(IProcess parent, string name)
            => ((Process)parent).AddChild(new Process(name, KindName.Of(typeof(TKind)), name));

        public void SetValue<T>(IProcess process, DynamicPropertySymbol<T> symbol, T value) => process.SetValue(symbol, value);

        public void AddSlot(IProcess chassis, string name, int index, IEnumerable<SlotConnectorInfo> connectors)
        {
            var slot = ((Process)chassis).AddChild(new Process(name, null, name) { SlotIndex = index });
            foreach (var connector in connectors)
            {
                slot.AddChild(new Process(connector.Name, ConnectorKind.Name, connector.Name) { ConnectorItem = connector.ConnectorCatalogItem });
            }
        }

        public IProcess CreateRoot(KindName kind, string displayName, string localName)
            => Root = new Process(localName, kind, displayName);

        public void AddModuleConnector(IProcess module, SlotConnectorInfo connector)
            => ((Process)module).AddChild(new Process(connector.Name, ConnectorKind.Name, connector.Name) { ConnectorItem = connector.ConnectorCatalogItem });

        public IProcess CreateRoot(KindName kind, string localName) => CreateRoot(kind, localName, localName);
    }
}

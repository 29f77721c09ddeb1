// Stand-in for the host's API: kinds, symbols, catalog item exports, contents and process service builders.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace NationalInstruments.SourceModel
{
    /// <summary>
    /// A kind's key: a local name in a namespace.
    /// </summary>
    public sealed record KindName(string LocalName, string NamespaceName)
    {
        public static KindName Get(string localName, string namespaceName) => new KindName(localName, namespaceName);

        /// <summary>
        /// The key that a kind class keeps in its static Name field.
        /// </summary>
        public static KindName Of(Type kind) => (KindName)kind.GetField("Name", BindingFlags.Public | BindingFlags.Static).GetValue(null);

        public override string ToString() => LocalName;
    }

    public abstract class Kind
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportKindAttribute : ExportAttribute
    {
        public ExportKindAttribute(Type kind) : base(typeof(Kind))
        {
        }
    }

    public enum CatalogAccessModifier
    {
        Public,
        Restricted
    }

    public interface ICatalogItemExport
    {
        void Build(ICatalogItemBuilder builder);
    }

    public interface ICatalogItemExport<TKind> : ICatalogItemExport
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportItemToCatalogAttribute : ExportAttribute
    {
        public ExportItemToCatalogAttribute(Type item) : base(typeof(ICatalogItemExport))
        {
        }

        public CatalogAccessModifier AccessModifier { get; set; }
    }

    public interface ICatalogItemBuilder
    {
        T GetHighLevelHelper<T>();

        IProcess BuildNetworkChassis(KindName kind, string displayName, string localName, bool isModular);

        IProcess CreateSubprocess<TKind>(IProcess parent, string name);

        void SetValue<T>(IProcess process, DynamicPropertySymbol<T> symbol, T value);
    }

    /// <summary>
    /// What a model element holds: symbol values. TryGetValue finds only values that were set.
    /// </summary>
    public interface ISystemModelContent
    {
        /// <summary>
        /// True for content that was made from hardware (deployed or discovered).
        /// </summary>
        bool IsDiscoveryContent { get; }

        bool TryGetValue<T>(DynamicPropertySymbol<T> symbol, out T value);

        void SetValue<T>(DynamicPropertySymbol<T> symbol, T value);
    }

    public interface IProcess : ISystemModelContent
    {
        string Name { get; }

        KindName Kind { get; }

        string DisplayName { get; }

        IReadOnlyList<IProcess> Children { get; }
    }

    /// <summary>
    /// A node of the process tree that a catalog item builds.
    /// </summary>
    public sealed class Process : IProcess
    {
        private readonly Dictionary<DynamicPropertySymbol, object> _values = new Dictionary<DynamicPropertySymbol, object>();
        private readonly List<IProcess> _children = new List<IProcess>();

        public Process(string name, KindName kind, string displayName)
        {
            Name = name;
            Kind = kind;
            DisplayName = displayName;
        }

        public string Name { get; set; }

        public KindName Kind { get; }

        public string DisplayName { get; }

        /// <summary>
        /// The slot index, for a chassis slot.
        /// </summary>
        public int? SlotIndex { get; set; }

        /// <summary>
        /// The connector catalog item that a connector is (on a module) or accepts (in a slot).
        /// </summary>
        public XName ConnectorItem { get; set; }

        public bool IsDiscoveryContent { get; set; }

        public IReadOnlyList<IProcess> Children => _children;

        public IReadOnlyDictionary<DynamicPropertySymbol, object> Values => _values;

        public Process AddChild(Process child)
        {
            _children.Add(child);
            return child;
        }

        public bool TryGetValue<T>(DynamicPropertySymbol<T> symbol, out T value)
        {
            var found = _values.TryGetValue(symbol, out var stored);
            value = found ? (T)stored : default(T);
            return found;
        }

        public void SetValue<T>(DynamicPropertySymbol<T> symbol, T value) => _values[symbol] = value;

        internal void SetValueObject(DynamicPropertySymbol symbol, object value) => _values[symbol] = value;

        public IEnumerable<Process> Descendants()
            => _children.Cast<Process>().SelectMany(c => c.Descendants().Prepend(c));
    }

    public abstract class DynamicPropertySymbol
    {
        protected DynamicPropertySymbol(string name, XNamespace xmlNamespace, bool isTransientForDeployment, bool isNonPersistent)
        {
            Name = name;
            Namespace = xmlNamespace;
            IsTransientForDeployment = isTransientForDeployment;
            IsNonPersistent = isNonPersistent;
        }

        public string Name { get; }

        public XNamespace Namespace { get; }

        public bool IsTransientForDeployment { get; }

        public bool IsNonPersistent { get; }

        public static DynamicPropertySymbolBuilder<T> CreateBuilder<T>(string name, XNamespace xmlNamespace)
            => new DynamicPropertySymbolBuilder<T>(name, xmlNamespace);

        public override string ToString() => Name;
    }

    public sealed class DynamicPropertySymbol<T> : DynamicPropertySymbol
    {
        internal DynamicPropertySymbol(string name, XNamespace xmlNamespace, T defaultValue, bool isTransientForDeployment, bool isNonPersistent)
            : base(name, xmlNamespace, isTransientForDeployment, isNonPersistent)
        {
            DefaultValue = defaultValue;
        }

        public T DefaultValue { get; }
    }

    public sealed class DynamicPropertySymbolBuilder<T>
    {
        private readonly string _name;
        private readonly XNamespace _xmlNamespace;
        private T _defaultValue;
        private bool _isTransientForDeployment;
        private bool _isNonPersistent;

        internal DynamicPropertySymbolBuilder(string name, XNamespace xmlNamespace)
        {
            _name = name;
            _xmlNamespace = xmlNamespace;
        }

        public DynamicPropertySymbolBuilder<T> WithDefaultValue(T value)
        {
            _defaultValue = value;
            return this;
        }

        public DynamicPropertySymbolBuilder<T> AsTransientForDeployment()
        {
            _isTransientForDeployment = true;
            return this;
        }

        public DynamicPropertySymbolBuilder<T> AsNonPersistent()
        {
            _isNonPersistent = true;
            return this;
        }

        public DynamicPropertySymbol<T> ToSymbol()
            => new DynamicPropertySymbol<T>(_name, _xmlNamespace, _defaultValue, _isTransientForDeployment, _isNonPersistent);
    }

    /// <summary>
    /// A class whose public static symbol fields belong to one model namespace.
    /// </summary>
    public abstract class SymbolsExport
    {
        public IEnumerable<DynamicPropertySymbol> Symbols
            => GetType().GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => typeof(DynamicPropertySymbol).IsAssignableFrom(f.FieldType))
                .Select(f => (DynamicPropertySymbol)f.GetValue(null));
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportSymbolsAttribute : ExportAttribute
    {
        public ExportSymbolsAttribute(string namespaceName) : base(typeof(SymbolsExport))
        {
        }
    }

    public interface IProcessServiceBuilder
    {
        void Build(IProcessServiceBuilderHelper helper);
    }

    public interface IProcessServiceBuilderHelper
    {
        void RegisterService<TService, TKind>(TService service);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ProcessServiceBuilderAttribute : ExportAttribute
    {
        public ProcessServiceBuilderAttribute(string namespaceName) : base(typeof(IProcessServiceBuilder))
        {
        }
    }

    /// <summary>
    /// The host's registry of (service type, kind) -> service, filled by every process service builder.
    /// </summary>
    public sealed class ProcessServiceRegistry : IProcessServiceBuilderHelper
    {
        private readonly Dictionary<(Type, KindName), object> _services = new Dictionary<(Type, KindName), object>();

        public void RegisterService<TService, TKind>(TService service) => _services[(typeof(TService), KindName.Of(typeof(TKind)))] = service;

        public TService GetService<TService>(KindName kind)
            => _services.TryGetValue((typeof(TService), kind), out var service) ? (TService)service : default(TService);
    }
}

using NationalInstruments.SourceModel;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemModel;

namespace NationalInstruments.Slsc.SystemDesign.SystemModel
{
    /// <summary>
    /// Defines SLSC chassis kind
    /// </summary>
    [ExportKind(typeof(SlscChassisKind))]
    public class SlscChassisKind : ChassisKind
    {
        /// <summary>
        /// The Kind key.
        /// </summary>
        public static readonly KindName Name = KindName.Get("Slsc.SlscChassisKind", SlscSystemModelNamespaceSchema.ParsableNamespaceName);
    }

    /// <summary>
    /// Defines SLSC module kind.
    /// </summary>
    [ExportKind(typeof(SlscModuleKind))]
    public class SlscModuleKind : ModuleKind
    {
        /// <summary>
        /// The Kind key.
        /// </summary>
        public static readonly KindName Name = KindName.Get("Slsc.SlscModuleKind", SlscSystemModelNamespaceSchema.ParsableNamespaceName);
    }

    /// <summary>
    /// Defines the module connector that is implemented by SLSC Module.
    /// </summary>
    [ExportKind(typeof(SlscModuleConnectorPortKind))]
    public class SlscModuleConnectorPortKind : ConnectorPortKind
    {
        /// <summary>
        /// The Kind key.
        /// </summary>
        public static readonly KindName Name = KindName.Get("Slsc.SlscModuleConnectorPortKind", SlscSystemModelNamespaceSchema.ParsableNamespaceName);
    }

    /// <summary>
    /// Defines a module slot connector
    /// </summary>
    public sealed class SlscModuleSlotConnectorInfo : SlotConnectorInfo
    {
        /// <summary>
        /// Construct a new module slot connector.
        /// </summary>
        public SlscModuleSlotConnectorInfo() : base("SLSC", SlscModuleConnectorCatalogItem.Name)
        {
        }
    }
}

using NationalInstruments.SourceModel;
using NationalInstruments.SystemManagement;
using System.Xml.Linq;

namespace NationalInstruments.Slsc.SystemDesign.SystemModel
{
    /// <summary>
    /// Defines SLSC symbols.
    /// </summary>
    [ExportSymbols(SlscSystemModelNamespaceSchema.ParsableNamespaceName)]
    public class SlscSymbols : SymbolsExport
    {
        private static readonly XNamespace _xmlNamespace = SlscSystemModelNamespaceSchema.ParsableNamespaceName;

        /// <summary>
        /// Defines a symbol for username.
        /// </summary>
        public static readonly DynamicPropertySymbol<string> Username =
            DynamicPropertySymbol.CreateBuilder<string>("Process.Username", _xmlNamespace).AsTransientForDeployment().ToSymbol();

        /// <summary>
        /// Defined a symbol for password.
        /// </summary>
        public static readonly DynamicPropertySymbol<string> Password =
            DynamicPropertySymbol.CreateBuilder<string>("Process.Password", _xmlNamespace).AsTransientForDeployment().ToSymbol();

        /// <summary>
        /// Defines a symbol for whether web server is supported.
        /// </summary>
        public static readonly DynamicPropertySymbol<bool> SupportWebServer =
            DynamicPropertySymbol.CreateBuilder<bool>("Process.SupportWebServer", _xmlNamespace).WithDefaultValue(false).AsNonPersistent().ToSymbol();

        /// <summary>
        /// Defines a symbol for state of web server.
        /// </summary>
        public static readonly DynamicPropertySymbol<bool> EnableWebServer =
            DynamicPropertySymbol.CreateBuilder<bool>("Process.EnableWebServer", _xmlNamespace).WithDefaultValue(false).ToSymbol();
    }
}

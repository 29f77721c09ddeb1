/*
 * Tests that the plug-in composes correctly when loaded into a PluginHost. They check that every
 * type gated on the SlscSupport toggle is composed and that the toggle is on. They also check the
 * registered model namespace schema, the exact set of exported kinds, and the symbols with their
 * deployment and persistence flags.
 */
using System.ComponentModel.Composition.ReflectionModel;
using System.Linq;
using NationalInstruments.Restricted.FeatureToggles;
using NationalInstruments.Shell;
using NationalInstruments.Slsc.SystemDesign.SystemModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using Xunit;

namespace Slsc.SystemDesign.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets a freshly composed
        /// host.
        /// </summary>
        private readonly PluginHost _host = new PluginHost(typeof(SlscFeatureToggles).Assembly);

        [Fact]
        public void PluginLoadsBehindItsFeatureToggle()
        {
            var composed = _host.Parts.Parts.Select(p => ReflectionModelServices.GetPartType(p).Value).ToList();
            // Collects the plug-in types whose part metadata requires the SlscSupport toggle; the
            // test expects 15 and requires each one among the composed parts.
            var requiringToggle = typeof(SlscFeatureToggles).Assembly.GetTypes()
                .Where(t => t.GetCustomAttributes(typeof(System.ComponentModel.Composition.PartMetadataAttribute), false)
                    .Cast<System.ComponentModel.Composition.PartMetadataAttribute>()
                    .Any(m => m.Name == "RequiredFeatureToggle" && (string)m.Value == SlscFeatureToggles.SlscSupport))
                .ToList();

            Assert.Equal(15, requiringToggle.Count);
            Assert.All(requiringToggle, t => Assert.Contains(t, composed));
            Assert.True(_host.IsToggleOn(SlscFeatureToggles.SlscSupport));
            Assert.True(SlscFeatureToggles.IsSlscSupportEnabled);
        }

        [Fact]
        public void ModelNamespaceIsRegistered()
        {
            var schema = _host.Container.GetExportedValue<NamespaceSchema>();
            Assert.Equal(SlscSystemModelNamespaceSchema.ParsableNamespaceName, schema.NamespaceName);
            Assert.Equal(new System.Version(1, 0, 0, 0), schema.Version);
            Assert.Equal(schema.Version, schema.OldestCompatibleVersion);
            Assert.Equal("Slsc System Design Plugin System Model", schema.FeatureSetName);

            var kinds = _host.Container.GetExportedValues<Kind>().Select(k => KindName.Of(k.GetType())).ToList();
            // Both sides are sorted by local name so that export order does not affect the
            // comparison.
            Assert.Equal(new[] { SlscChassisKind.Name, SlscModuleKind.Name, SlscModuleConnectorPortKind.Name }.OrderBy(k => k.LocalName), kinds.OrderBy(k => k.LocalName));

            var symbols = _host.Container.GetExportedValues<SymbolsExport>().Single().Symbols.ToList();
            // The symbols must be exported in exactly this order.
            Assert.Equal(new DynamicPropertySymbol[] { SlscSymbols.Username, SlscSymbols.Password, SlscSymbols.SupportWebServer, SlscSymbols.EnableWebServer }, symbols);
            Assert.True(SlscSymbols.Password.IsTransientForDeployment);
            Assert.True(SlscSymbols.SupportWebServer.IsNonPersistent);
        }
    }
}

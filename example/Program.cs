using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using NationalInstruments.Design;
using NationalInstruments.MetaDiagram.Design;
using NationalInstruments.Restricted.FeatureToggles;
using NationalInstruments.Shell;
using NationalInstruments.Slsc.SystemDesign.SystemModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.Core;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;

namespace SlscExample
{
    /// <summary>
    /// Does the host's part: loads the plug-in through MEF, hands it the hardware of the given file,
    /// and prints what each job returns.
    /// </summary>
    public static class Program
    {
        private const string SystemId = "system-1";
        private static readonly AttributeTag AddedToLocalConfiguration = new AttributeTag(0x21000000, PropertyType.BOOL);
        private static readonly AttributeTag EnableWebServer = new AttributeTag(0x21004000, PropertyType.BOOL);

        public static async Task<int> Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: SlscExample HARDWARE-FILE ADDRESS USERNAME PASSWORD");
                return 2;
            }

            var host = new PluginHost(typeof(SlscFeatureToggles).Assembly);
            HardwareFile.Load(File.ReadAllText(args[0]), host.LocalHardware, host.RemoteHardware);

            Console.WriteLine($"SLSC support enabled: {SlscFeatureToggles.IsSlscSupportEnabled} (toggle on in the host: {host.IsToggleOn(SlscFeatureToggles.SlscSupport)})");
            Console.WriteLine($"plug-in parts composed: {host.Parts.Parts.Count()}");
            var schema = host.Container.GetExportedValue<NamespaceSchema>();
            Console.WriteLine($"schema: {schema.NamespaceName} version {schema.Version} (oldest compatible {schema.OldestCompatibleVersion}), feature set '{schema.FeatureSetName}'");
            Console.WriteLine($"kinds: {string.Join(", ", host.Container.GetExportedValues<Kind>().Select(k => KindName.Of(k.GetType())))}");
            Console.WriteLine($"symbols: {string.Join(", ", host.Container.GetExportedValues<SymbolsExport>().SelectMany(s => s.Symbols))}");
            return 0;
        }
    }
}

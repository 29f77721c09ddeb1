/*
 * Builds PluginHost instances for the tests, with the plug-in assembly loaded and hardware taken
 * from JSON text. Create loads a whole file into local and remote hardware. CreateWithLocal and
 * AddLocal wrap resource objects in a "local" array, and AddLocal adds them to an existing host.
 */
using NationalInstruments.Restricted.FeatureToggles;
using NationalInstruments.Shell;
using NationalInstruments.SystemApi.Core;

namespace Slsc.SystemDesign.Tests
{
    /// <summary>
    /// The stand-in host with the plug-in loaded and the given hardware file contents.
    /// </summary>
    internal static class TestHost
    {
        /// <summary>
        /// The standard chassis that address lookups and adding are tested against: present, model
        /// 30890, and reachable by IP, hostname or alias.
        /// </summary>
        public const string Chassis = """
            { "id": "chassis-1", "experts": ["slsc"], "services": ["PersistentPropertyStorage"], "present": true,
              "tags": { "ItemIsChassis": true, "ModelName": "NI SLSC-12001", "ModelNumber": 30890, "SerialNumber": "S1",
                        "DriverUserAlias0": "chassis-one.local", "TcpAddrIP0": "127.0.0.2", "TcpPrimaryHostname": "chassis-one",
                        "0x21003000": true, "0x21004000": false } }
            """;

        public static PluginHost Create(string json)
        {
            var host = new PluginHost(typeof(SlscFeatureToggles).Assembly);
            HardwareFile.Load(json, host.LocalHardware, host.RemoteHardware);
            return host;
        }

        /// <summary>
        /// For example, CreateWithLocal(a, b) loads { "local": [ a,b ] }; with no arguments it
        /// loads an empty local list.
        /// </summary>
        public static PluginHost CreateWithLocal(params string[] resources) => Create($$"""{ "local": [ {{string.Join(",", resources)}} ] }""");

        /// <summary>
        /// Loading into an existing host keeps the resources already there.
        /// </summary>
        public static void AddLocal(PluginHost host, string resource)
            => HardwareFile.Load($$"""{ "local": [ {{resource}} ] }""", host.LocalHardware, host.RemoteHardware);
    }
}

// Stand-in for the host's API: model namespace schemas, schema versions and the envoys' service registration.
using System;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using NationalInstruments.SystemApi.SystemManagement;

namespace NationalInstruments.SourceModel.Persistence
{
    public abstract class NamespaceSchema
    {
        protected NamespaceSchema(Assembly assembly)
        {
        }

        public Version Version { get; protected set; }

        public Version OldestCompatibleVersion { get; protected set; }

        public abstract string FeatureSetName { get; }

        public abstract string NamespaceName { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ParsableNamespaceSchemaAttribute : ExportAttribute
    {
        public ParsableNamespaceSchemaAttribute(string namespaceName, string version) : base(typeof(NamespaceSchema))
        {
        }
    }
}

namespace NationalInstruments.DynamicProperties
{
    public static class VersionExtensions
    {
        private static readonly Regex _format = new Regex(@"^(\d+)\.(\d+)\.(\d+)(?:[a-z](\d+))?$");

        /// <summary>
        /// Reads "MAJOR.MINOR.FIX" with an optional phase letter and build number, as "1.0.0d0".
        /// </summary>
        public static Version Parse(string version)
        {
            var match = _format.Match(version);
            if (!match.Success)
            {
                throw new FormatException($"'{version}' is not a schema version.");
            }

            int Part(int group) => match.Groups[group].Success ? int.Parse(match.Groups[group].Value, CultureInfo.InvariantCulture) : 0;
            return new Version(Part(1), Part(2), Part(3), Part(4));
        }
    }
}

namespace NationalInstruments.SourceModel.Envoys
{
    public static class ProcessServiceBuilderHelperExtensions
    {
        public static void RegisterSystemApiResourceChangeService<TKind>(this IProcessServiceBuilderHelper helper, SystemApiResourceChangeService service)
            => helper.RegisterService<SystemApiResourceChangeService, TKind>(service);
    }
}

// Stand-in for the host's API: feature toggles. A toggle is on when a class exported with
// [ExportFeatureToggles] exposes it with [ExposeFeatureToggle].
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using NationalInstruments.Core;

namespace NationalInstruments.FeatureToggles
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExportFeatureTogglesAttribute : ExportAttribute
    {
        public const string FeatureTogglesContractName = "FeatureToggles";

        public ExportFeatureTogglesAttribute() : base(FeatureTogglesContractName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ExposeFeatureToggleAttribute : Attribute
    {
        public ExposeFeatureToggleAttribute(string category, string description, string name, CodeReadiness readiness, string[] prerequisites)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The toggle rule: a toggle is on when the exported provider type exposes it.
        /// </summary>
        public static bool IsToggleOn(Type provider, string toggle)
            => provider.IsDefined(typeof(ExportFeatureTogglesAttribute), false)
                && provider.GetCustomAttributes<ExposeFeatureToggleAttribute>().Any(a => a.Name == toggle);
    }

    public abstract class FeatureTogglesProvider<T>
    {
        protected static FeatureToggleValueCache CreateFeatureToggleValueCache(string toggle)
            => new FeatureToggleValueCache(() => ExposeFeatureToggleAttribute.IsToggleOn(typeof(T), toggle));
    }

    public sealed class FeatureToggleValueCache
    {
        private readonly Lazy<bool> _isEnabled;

        public FeatureToggleValueCache(Func<bool> evaluate)
        {
            _isEnabled = new Lazy<bool>(evaluate);
        }

        public bool IsEnabled => _isEnabled.Value;
    }
}

using NationalInstruments.Core;
using NationalInstruments.FeatureToggles;

namespace NationalInstruments.Restricted.FeatureToggles
{
    /// <summary>
    /// Defines all feature toggles for the SLSC plugin
    /// </summary>
    [ExportFeatureToggles]
    [ExposeFeatureToggle(
        SlscSupportCategory,
        SlscSupportDescription,
        SlscSupport,
        CodeReadiness.ReleaseCandidate,
        new string[] { })]
    public class SlscFeatureToggles : FeatureTogglesProvider<SlscFeatureToggles>
    {
        private const string FeaturePrefix = "Slsc.SystemDesign.FeatureToggle.";
        private const string SlscSupportCategory = "SLSC Support";
        private const string SlscSupportDescription = "Enable support for SLSC devices";

        /// <summary>
        /// Enables support in System Explorer for discovering, configuring, using, importing/exporting, targeting, resetting, managing remotely, deploying to, and more for SLSC devices.
        /// </summary>
        public const string SlscSupport = FeaturePrefix + nameof(SlscSupport);
        // The toggle value is cached once per process in a static field, so reading
        // IsSlscSupportEnabled does not evaluate the toggle again.
        private static readonly FeatureToggleValueCache _slscSupportCache = CreateFeatureToggleValueCache(SlscSupport);
        /// <summary>
        /// Gets the cached result to determine if the SLSC Support feature is enabled
        /// </summary>
        public static bool IsSlscSupportEnabled => _slscSupportCache.IsEnabled;
    }
}

using NationalInstruments.DynamicProperties;
using NationalInstruments.Slsc.SystemDesign.Resources;
using NationalInstruments.Slsc.SystemDesign.SystemModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using System;
using System.ComponentModel.Composition;

namespace NationalInstruments.Slsc.SystemDesign.SystemModel
{
    /// <summary>
    /// Defines a system model namespace schema.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ParsableNamespaceSchema(SlscSystemModelNamespaceSchema.ParsableNamespaceName, SlscSystemModelNamespaceSchema.CurrentVersion)]
    public sealed class SlscSystemModelNamespaceSchema : NamespaceSchema
    {
        /// <summary>
        /// The SLSC session namespace.
        /// </summary>
        public const string ParsableNamespaceName = "http://www.ni.com/Slsc.SystemDesign.plugin/SystemModel";

        /// <summary>
        /// The current Slsc namespace schema version.
        /// </summary>
        public const string CurrentVersion = "1.0.0d0";

        /// <summary>
        /// Initializes a new instance of the <see cref="SlscSystemModelNamespaceSchema"/> class
        /// </summary>
        public SlscSystemModelNamespaceSchema() : base(typeof(SlscSystemModelNamespaceSchema).Assembly)
        {
            // Version and OldestCompatibleVersion are both the current version, so content saved
            // under any other schema version of this namespace is not treated as compatible.
            Version = VersionExtensions.Parse(CurrentVersion);
            OldestCompatibleVersion = VersionExtensions.Parse(CurrentVersion);
        }

        /// <summary>
        /// Gets the name of the NamespaceSchema.
        /// </summary>
        public override string FeatureSetName { get { return LocalizedStrings.SlscSystemDesignPluginSystemModelFeatureName; } }

        /// <summary>
        /// Gets the name of the namespace described by the schema.
        /// </summary>
        public override string NamespaceName { get { return ParsableNamespaceName; } }
    }
}

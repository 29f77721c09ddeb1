/*
 * Declares the two driver packages an SLSC system requires and registers them as one required
 * software service for both the chassis and module kinds. Each package is marked required with a
 * minimum version of 22.8.0; the standard package covers Windows and both Linux RT targets, while
 * the runtime package covers Windows only.
 */
using System.ComponentModel.Composition;
using NationalInstruments.Slsc.SystemDesign.Resources;
using NationalInstruments.Slsc.SystemDesign.SystemModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Slsc.SystemDesign.SystemDiagram {
    /// <summary>
    /// The NonShared creation policy gives each composition import its own builder instance.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ProcessServiceBuilder("http://www.ni.com/Slsc.SystemDesign.plugin/SystemModel")]
    internal class SlscRequiredDriverServiceBuilder : IProcessServiceBuilder
    {
        public static readonly HardwareDriverPackageInfo StandardDriverPackage =
            HardwareDriverPackageInfo.CreateBuilder("ni-slsc", LocalizedStrings.SlscPackageName)
                                       .AsRequired(true)
                                       .WithMinimumRequiredVersion("22.8.0")
                                       .WithSupportedPlatforms(PlatformSupportType.Windows |
                                                               PlatformSupportType.LinuxRt32 |
                                                               PlatformSupportType.LinuxRt64)
                                       .Build();

        /// <summary>
        /// Unlike the standard package, this one lists Windows as its only platform.
        /// </summary>
        public static readonly HardwareDriverPackageInfo WindowsDriverRuntimePackage =
            HardwareDriverPackageInfo.CreateBuilder("ni-slsc-runtime", LocalizedStrings.SlscWindowsRuntimePackageName)
                                       .AsRequired(true)
                                       .WithMinimumRequiredVersion("22.8.0")
                                       .WithSupportedPlatforms(PlatformSupportType.Windows)
                                       .Build();

        public void Build(IProcessServiceBuilderHelper helper)
        {
            // Per-kind
            var requiredDriverService = new SimpleRequiredSoftwareService(new[] { StandardDriverPackage, WindowsDriverRuntimePackage});
            // The same service instance serves both kinds, so chassis and modules list identical
            // packages.
            helper.RegisterService<RequiredSoftwareService, SlscChassisKind>(requiredDriverService);
            helper.RegisterService<RequiredSoftwareService, SlscModuleKind>(requiredDriverService);
        }
    }
}

/*
 * Keeps slsc module content in step with discovery while refusing deployment. Each update copies
 * the supported self-test and reset modes from the bag into their symbols. Every change mode is
 * reported as unsupported and ApplyChangeToBag does nothing, so this service never writes module
 * changes back to the bag.
 */
using NationalInstruments.Slsc.SystemDesign.SystemModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Slsc.SystemDesign.SystemManagement
{
    public class SlscModuleResourceChangeService : SystemApiResourceChangeService
    {
        protected override void UpdateContentFromBag(
            ISystemApiBackEnd backEnd,
            ISystemModelContent content,
            IReadOnlyPropertyBag bag,
            IDiscoveryModificationContext context)
        {
            context.UpdateSymbolFromBag(
                bag,
                AttributeTag.SupportSelfTestModes,
                DiscoverySymbols.SupportedSelfTestModes,
                content);

            context.UpdateSymbolFromBag(
                bag,
                AttributeTag.SupportDeviceResetModes,
                DiscoverySymbols.SupportedResetModes,
                content);
        }

        /// <summary>
        /// Returns false for every mode, so this service offers no deployment of module changes.
        /// </summary>
        protected override bool SupportsChangeModeForDeployment(ResourceChangeMode mode) => false;

        protected override void ApplyChangeToBag(
            ISystemApiBackEnd backEnd,
            ResourceChangeDescriptor changeDescriptor,
            PropertyBag bag,
            IResourceChangeContext context)
        {
        }
    }
}

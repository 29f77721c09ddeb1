/*
 * Reports an slsc resource as Connected only when its chassis is marked as added to the local
 * configuration, and as Other otherwise. It is bound to the slsc keyword at weight 0.5.
 */
using System.ComponentModel.Composition;
using NationalInstruments.Core;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;
using static NationalInstruments.SystemManagement.ResourceConnectionStatus;
using static NationalInstruments.SystemApi.AttributeTag;

namespace NationalInstruments.Slsc.SystemDesign.SystemManagement
{
    [Export(typeof(ResourceStatusService<ISystemApiBackEnd>))]
    [BindsToKeyword("slsc")]
    [Weight(0.5)]
    public class SlscResourceStatusService : NetworkResourceStatusService
    {
        public override ResourceConnectionStatus GetResourceConnectionStatus(ISystemApiBackEnd backEnd, IDiscoveryResource resource)
        {
            IReadOnlyPropertyBag bag = backEnd.GetBagForResource(resource);
            // A module reads its link parent's bag instead, so every module shares its chassis's
            // status; a module without a parent is Other.
            if (!bag.GetPropertyOrDefault(ItemIsChassis, false))
            {
                var parent = backEnd.GetLinkParentForResource(resource);
                if (parent == null)
                {
                    return Other;
                }

                bag = backEnd.GetBagForResource(parent);
            }

            // A missing flag counts as not added.
            if (!bag.GetPropertyOrDefault(SlscAttributeTags.AddedToLocalConfiguration, false))
            {
                return Other;
            }

            return Connected;
        }
    }
}

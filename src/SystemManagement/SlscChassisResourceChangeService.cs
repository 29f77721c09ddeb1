/*
 * Translates SLSC resource changes into System API property bags and carries bag values back into
 * the model. On deployment, a create descriptor strips identity properties, names the driver,
 * writes the credentials and records either a list of IP addresses or a hostname. A modify
 * descriptor copies only the web-server enable flag. In the other direction, the web-server enable
 * and support values in a bag are written back to the matching model symbols. Only Create and
 * Modify are accepted for deployment, and ApplyChangeToBag leaves the bag untouched for any other
 * mode.
 */
using NationalInstruments.Slsc.SystemDesign.SystemModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace NationalInstruments.Slsc.SystemDesign.SystemManagement
{
    /// <summary>
    /// Slsc Resource Change Service.
    /// </summary>
    public class SlscChassisResourceChangeService : SystemApiResourceChangeService
    {
        /// <inheritdoc />
        protected override void ApplyChangeToBag(ISystemApiBackEnd backEnd, ResourceChangeDescriptor changeDescriptor, PropertyBag bag, IResourceChangeContext context)
        {
            // The dispatch mirrors SupportsChangeModeForDeployment, so every mode that is reported
            // as supported has a branch here.
            if (changeDescriptor.Mode == ResourceChangeMode.Create)
            {
                ApplyCreationChange(changeDescriptor, bag);
            }
            else if (changeDescriptor.Mode == ResourceChangeMode.Modify)
            {
                ApplyModificationChange(backEnd, changeDescriptor, bag);
            }
        }

        /// <inheritdoc />
        protected override bool SupportsChangeModeForDeployment(ResourceChangeMode mode)
        {
            return mode == ResourceChangeMode.Create || mode == ResourceChangeMode.Modify;
        }

        /// <inheritdoc />
        protected override void UpdateContentFromBag(ISystemApiBackEnd backEnd, ISystemModelContent content, IReadOnlyPropertyBag bag, IDiscoveryModificationContext context)
        {
            // Both web-server values flow from the bag into the content, but the modify path sends
            // only EnableWebServer back to the bag.
            context.UpdateSymbolFromBag(bag, SlscAttributeTags.EnableWebServer, SlscSymbols.EnableWebServer, content);
            context.UpdateSymbolFromBag(bag, SlscAttributeTags.SupportWebServer, SlscSymbols.SupportWebServer, content);
        }

        /// <summary>
        /// Applies a change description creating a resource via Deployment.
        /// </summary>
        private void ApplyCreationChange(ResourceChangeDescriptor changeDescriptor, PropertyBag bag)
        {
            // Removes the model, vendor and bus-type properties, so the bag for a new resource
            // carries none of them.
            bag.DeleteProperty(AttributeTag.ModelName);
            bag.DeleteProperty(AttributeTag.ModelNumber);
            bag.DeleteProperty(AttributeTag.VendorName);
            bag.DeleteProperty(AttributeTag.VendorNumber);
            bag.DeleteProperty(AttributeTag.ConnectsToBusType);

            bag.SetProperty(AttributeTag.DriverProgName0, "slsc", false);

            // A create that lacks a username or password change, or has a null value, writes an
            // empty value.
            var username = changeDescriptor.SymbolChanges.FirstOrDefault(s => s.Symbol == SlscSymbols.Username)?.TargetValue?.ToString() ?? string.Empty;
            var password = changeDescriptor.SymbolChanges.FirstOrDefault(s => s.Symbol == SlscSymbols.Password)?.TargetValue?.ToString() ?? string.Empty;

            bag.SetProperty(SlscAttributeTags.Username, username, true);
            bag.SetProperty(SlscAttributeTags.Password, password, true);

            // With an address change present, the count goes first and each address follows at
            // consecutive tags: two addresses give TcpNumberOfAddr = 2, then TcpAddrIP0 and
            // TcpAddrIP0 + 1.
            if (TryGetSymbolChangeValue(changeDescriptor, DiscoverySymbols.ConnectionIPAddress, out IReadOnlyList<IPAddress> targetValue))
            {
                bag.SetProperty(AttributeTag.TcpNumberOfAddr, targetValue.Count, false);
                var index = 0;
                foreach (var targetIp in targetValue)
                {
                    bag.SetProperty(AttributeTag.TcpAddrIP0 + index, targetIp.ToString(), false);
                    index++;
                }
            }
            else
            {
                // The hostname is used only when there is no IP change; if there is no hostname
                // change either, the default null string is what gets written.
                TryGetSymbolChangeValue(changeDescriptor, DiscoverySymbols.ConnectionHostname, out string targetHostname);
                bag.SetProperty(AttributeTag.TcpPrimaryHostname, targetHostname, true);
            }
        }

        /// <summary>
        /// Applies a change description modifying the resource properties via Deployment.
        /// </summary>
        private void ApplyModificationChange(ISystemApiBackEnd backEnd, ResourceChangeDescriptor changeDescriptor, PropertyBag bag)
        {
            // The identity lambda passes the symbol value into the bag unchanged.
            bag.UpdateBagFromChangeDescriptor(SlscAttributeTags.EnableWebServer, SlscSymbols.EnableWebServer, changeDescriptor, x => x);
        }

        /// <summary>
        /// Finds the first symbol change whose Symbol equals the requested one under == and casts
        /// its TargetValue to T. If there is no match, it returns false with default(T). A
        /// TargetValue of another type makes the cast throw.
        /// </summary>
        private static bool TryGetSymbolChangeValue<T>(ResourceChangeDescriptor changeDescriptor, DynamicPropertySymbol<T> symbol, out T value)
        {
            DynamicPropertySymbolValueDifference symbolDescriptor = changeDescriptor.SymbolChanges.FirstOrDefault(x => x.Symbol == symbol);
            if (symbolDescriptor != null)
            {
                value = (T)symbolDescriptor.TargetValue;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}

// Stand-in for the host's API: the System API back end, its resources and the resource change
// service that deployment and discovery go through.
using System;
using System.Linq;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemApi.SystemManagement
{
    /// <summary>
    /// A hardware resource: its id, property bag and optional link parent.
    /// </summary>
    public sealed class SystemApiResource : IDiscoveryResource
    {
        public SystemApiResource(string resourceId, PropertyBag bag, string parentId)
        {
            ResourceId = resourceId;
            Bag = bag;
            ParentId = parentId;
        }

        public string ResourceId { get; }

        public PropertyBag Bag { get; }

        public string ParentId { get; }
    }

    public interface ISystemApiBackEnd
    {
        IReadOnlyPropertyBag GetBagForResource(IDiscoveryResource resource);

        IDiscoveryResource GetLinkParentForResource(IDiscoveryResource resource);
    }

    public interface IResourceChangeContext
    {
    }

    public interface IDiscoveryModificationContext
    {
        void UpdateSymbolFromBag<T>(IReadOnlyPropertyBag bag, AttributeTag tag, DynamicPropertySymbol<T> symbol, ISystemModelContent content);
    }

    /// <summary>
    /// Copies a tag's value into the content when the bag holds it; a missing tag leaves the content as it was.
    /// </summary>
    public sealed class DiscoveryModificationContext : IDiscoveryModificationContext
    {
        public void UpdateSymbolFromBag<T>(IReadOnlyPropertyBag bag, AttributeTag tag, DynamicPropertySymbol<T> symbol, ISystemModelContent content)
        {
            if (bag[tag] is T value)
            {
                content.SetValue(symbol, value);
            }
        }
    }

    public abstract class SystemApiResourceChangeService
    {
        /// <summary>
        /// Applies a deployed change to the bag; a mode the service does not support is refused.
        /// </summary>
        public void ApplyChange(ISystemApiBackEnd backEnd, ResourceChangeDescriptor changeDescriptor, PropertyBag bag, IResourceChangeContext context)
        {
            if (!SupportsChangeModeForDeployment(changeDescriptor.Mode))
            {
                throw new NotSupportedException($"{GetType().Name} does not deploy {changeDescriptor.Mode} changes.");
            }

            ApplyChangeToBag(backEnd, changeDescriptor, bag, context);
        }

        public void UpdateContent(ISystemApiBackEnd backEnd, ISystemModelContent content, IReadOnlyPropertyBag bag, IDiscoveryModificationContext context)
            => UpdateContentFromBag(backEnd, content, bag, context);

        protected abstract void ApplyChangeToBag(ISystemApiBackEnd backEnd, ResourceChangeDescriptor changeDescriptor, PropertyBag bag, IResourceChangeContext context);

        protected abstract bool SupportsChangeModeForDeployment(ResourceChangeMode mode);

        protected abstract void UpdateContentFromBag(ISystemApiBackEnd backEnd, ISystemModelContent content, IReadOnlyPropertyBag bag, IDiscoveryModificationContext context);
    }

    public static class SystemApiChangeExtensions
    {
        /// <summary>
        /// Writes the symbol's target value, converted, to the tag when the descriptor changes the symbol.
        /// </summary>
        public static void UpdateBagFromChangeDescriptor<T, TValue>(this PropertyBag bag, AttributeTag tag, DynamicPropertySymbol<T> symbol, ResourceChangeDescriptor changeDescriptor, Func<T, TValue> convert)
        {
            var change = changeDescriptor.SymbolChanges.FirstOrDefault(c => c.Symbol == symbol);
            if (change != null)
            {
                bag.SetProperty(tag, convert((T)change.TargetValue), false);
            }
        }
    }
}

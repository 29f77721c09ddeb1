// Stand-in for the host's API: the local and remote hardware managers, held in memory and loaded
// from the hardware file (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemApi.Core
{
    /// <summary>
    /// Holds the local resources and raises ResourcesUpdated when one is added, changed or removed.
    /// </summary>
    public sealed class LocalHardwareManager : IReadOnlyLocalHardwareManager, ISystemApiBackEnd
    {
        private readonly List<SystemApiResource> _resources = new List<SystemApiResource>();

        public event EventHandler<HardwareManagerUpdateEventArgs> ResourcesUpdated;

        public IEnumerable<SystemApiResource> Resources => _resources;

        public IEnumerable<IReadOnlyPropertyBag> PropertyBags => _resources.Select(r => r.Bag);

        public Task RefreshAllAsync() => Task.CompletedTask;

        public void Add(SystemApiResource resource)
        {
            _resources.Add(resource);
            Raise(new[] { resource }, Array.Empty<SystemApiResource>(), Array.Empty<SystemApiResource>());
        }

        public void Change(string resourceId, Action<PropertyBag> change)
        {
            var resource = Find(resourceId);
            change(resource.Bag);
            Raise(Array.Empty<SystemApiResource>(), new[] { resource }, Array.Empty<SystemApiResource>());
        }

        public void Remove(string resourceId)
        {
            var resource = Find(resourceId);
            _resources.Remove(resource);
            Raise(Array.Empty<SystemApiResource>(), Array.Empty<SystemApiResource>(), new[] { resource });
        }

        public IReadOnlyPropertyBag GetBagForResource(IDiscoveryResource resource) => Find(resource.ResourceId)?.Bag;

        public IDiscoveryResource GetLinkParentForResource(IDiscoveryResource resource)
            => Find(Find(resource.ResourceId)?.ParentId);

        private SystemApiResource Find(string resourceId) => _resources.FirstOrDefault(r => r.ResourceId == resourceId);

        private void Raise(SystemApiResource[] added, SystemApiResource[] changed, SystemApiResource[] removed)
            => ResourcesUpdated?.Invoke(this, new HardwareManagerUpdateEventArgs(added, changed, removed));
    }

    /// <summary>
    /// Serves the hardware file's remote systems: a wrong username or password is refused, and no
    /// system answers at an unknown address.
    /// </summary>
    public sealed class RemoteHardwareManagerFactory : IHardwareManagerFactory
    {
        private readonly List<(string Address, string Username, string Password, List<SystemApiResource> Resources)> _systems
            = new List<(string, string, string, List<SystemApiResource>)>();

        public void AddSystem(string address, string username, string password, List<SystemApiResource> resources)
            => _systems.Add((address, username, password, resources));

        public Task<IRemoteHardwareManager> CreateRemoteHardwareManagerAsync(SimpleRemoteSystemAccessInformation accessInformation)
        {
            var system = _systems.FirstOrDefault(s => string.Equals(s.Address, accessInformation.Address, StringComparison.OrdinalIgnoreCase));
            if (system.Address == null)
            {
                throw new SysApiException($"No system answers at '{accessInformation.Address}'.");
            }

            if (system.Username != accessInformation.Username || system.Password != accessInformation.Password)
            {
                throw new UnauthorizedAccessException($"The username or password for '{system.Address}' is wrong.");
            }

            return Task.FromResult<IRemoteHardwareManager>(new RemoteHardwareManager(system.Resources.Select(r => r.Bag).ToList()));
        }

        private sealed class RemoteHardwareManager : IRemoteHardwareManager
        {
            public RemoteHardwareManager(IEnumerable<IReadOnlyPropertyBag> propertyBags)
            {
                PropertyBags = propertyBags;
            }

            public IEnumerable<IReadOnlyPropertyBag> PropertyBags { get; }

            public Task RefreshAllAsync() => Task.CompletedTask;

            public void Dispose()
            {
            }
        }
    }

    /// <summary>
    /// Reads the hardware file: { "local": [RESOURCE...], "remote": [{ "address", "username", "password", "resources": [RESOURCE...] }] }.
    /// </summary>
    public static class HardwareFile
    {
        public static void Load(string json, LocalHardwareManager local, RemoteHardwareManagerFactory remote)
        {
            using var document = JsonDocument.Parse(json);
            var root = document.RootElement;
            if (root.TryGetProperty("local", out var localResources))
            {
                foreach (var resource in localResources.EnumerateArray())
                {
                    local.Add(ReadResource(resource));
                }
            }

            if (root.TryGetProperty("remote", out var remoteSystems))
            {
                foreach (var system in remoteSystems.EnumerateArray())
                {
                    remote.AddSystem(
                        system.GetProperty("address").GetString(),
                        system.GetProperty("username").GetString(),
                        system.GetProperty("password").GetString(),
                        system.GetProperty("resources").EnumerateArray().Select(ReadResource).ToList());
                }
            }
        }

        /// <summary>
        /// A resource's bag: its tags, experts (highest weighted first, the first one also being
        /// DriverProgName0 unless a tag gives it), services, present status, and its id as unique name.
        /// </summary>
        private static SystemApiResource ReadResource(JsonElement resource)
        {
            var id = resource.GetProperty("id").GetString();
            var bag = new PropertyBag { UniqueName = id };
            bag.Experts.AddRange(Strings(resource, "experts"));
            foreach (var service in Strings(resource, "services"))
            {
                bag.Services.Add(Enum.Parse<ServiceType>(service));
            }

            bag.PresentStatus = resource.TryGetProperty("present", out var present) && present.GetBoolean() ? IsPresentStatus.Present : IsPresentStatus.NotPresent;
            if (bag.Experts.Count > 0)
            {
                bag.SetProperty(AttributeTag.DriverProgName0, bag.Experts[0], false);
            }

            if (resource.TryGetProperty("tags", out var tags))
            {
                foreach (var tag in tags.EnumerateObject())
                {
                    bag.SetProperty(ReadTag(tag.Name), ReadValue(tag.Value), false);
                }
            }

            var parent = resource.TryGetProperty("parent", out var parentId) ? parentId.GetString() : null;
            return new SystemApiResource(id, bag, parent);
        }

        private static IEnumerable<string> Strings(JsonElement resource, string name)
            => resource.TryGetProperty(name, out var values) ? values.EnumerateArray().Select(v => v.GetString()) : Enumerable.Empty<string>();

        private static AttributeTag ReadTag(string name)
            => name.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? new AttributeTag(int.Parse(name.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture), PropertyType.STRING)
                : (AttributeTag)typeof(AttributeTag).GetField(name)?.GetValue(null) ?? throw new InvalidDataException($"Unknown tag '{name}'.");

        private static object ReadValue(JsonElement value)
            => value.ValueKind switch
            {
                JsonValueKind.True => true,
                JsonValueKind.False => false,
                JsonValueKind.Number => value.GetInt32(),
                _ => value.GetString(),
            };
    }
}

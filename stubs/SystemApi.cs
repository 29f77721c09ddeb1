// Stand-in for the host's API: the System API's attribute tags and property bags.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.SystemApi
{
    public enum PropertyType
    {
        BOOL,
        INT,
        STRING
    }

    public enum ServiceType
    {
        PersistentPropertyStorage
    }

    public enum IsPresentStatus
    {
        NotPresent,
        Present
    }

    public enum AttrBusType
    {
        VXIbusExpress = 16
    }

    /// <summary>
    /// A property id with its value type. Host tags get ids of the stand-in's choosing, 0x100 apart,
    /// so that a tag plus an index gives the following ids.
    /// </summary>
    public sealed class AttributeTag : IEquatable<AttributeTag>
    {
        public static readonly AttributeTag ModelName = new AttributeTag(0x1000, PropertyType.STRING);
        public static readonly AttributeTag ModelNumber = new AttributeTag(0x1100, PropertyType.INT);
        public static readonly AttributeTag VendorName = new AttributeTag(0x1200, PropertyType.STRING);
        public static readonly AttributeTag VendorNumber = new AttributeTag(0x1300, PropertyType.INT);
        public static readonly AttributeTag ConnectsToBusType = new AttributeTag(0x1400, PropertyType.INT);
        public static readonly AttributeTag SerialNumber = new AttributeTag(0x1500, PropertyType.STRING);
        public static readonly AttributeTag DriverProgName0 = new AttributeTag(0x1600, PropertyType.STRING);
        public static readonly AttributeTag DriverUserAlias0 = new AttributeTag(0x1700, PropertyType.STRING);
        public static readonly AttributeTag SystemUserComment = new AttributeTag(0x1800, PropertyType.STRING);
        public static readonly AttributeTag CalMiscComments = new AttributeTag(0x1900, PropertyType.STRING);
        public static readonly AttributeTag SystemDeviceClass = new AttributeTag(0x1A00, PropertyType.STRING);
        public static readonly AttributeTag ItemIsChassis = new AttributeTag(0x1B00, PropertyType.BOOL);
        public static readonly AttributeTag SlotNumber = new AttributeTag(0x1C00, PropertyType.INT);
        public static readonly AttributeTag SupportSelfTestModes = new AttributeTag(0x1D00, PropertyType.INT);
        public static readonly AttributeTag SupportDeviceResetModes = new AttributeTag(0x1E00, PropertyType.INT);
        public static readonly AttributeTag TcpNumberOfAddr = new AttributeTag(0x1F00, PropertyType.INT);
        public static readonly AttributeTag TcpAddrIP0 = new AttributeTag(0x2000, PropertyType.STRING);
        public static readonly AttributeTag TcpPrimaryHostname = new AttributeTag(0x2100, PropertyType.STRING);

        public AttributeTag(int id, PropertyType type)
        {
            Id = id;
            Type = type;
        }

        public int Id { get; }

        public PropertyType Type { get; }

        public static AttributeTag operator +(AttributeTag tag, int offset) => new AttributeTag(tag.Id + offset, tag.Type);

        public bool Equals(AttributeTag other) => other != null && other.Id == Id;

        public override bool Equals(object obj) => Equals(obj as AttributeTag);

        public override int GetHashCode() => Id;

        public override string ToString()
            => typeof(AttributeTag).GetFields().FirstOrDefault(f => f.IsStatic && Equals(f.GetValue(null)))?.Name ?? $"0x{Id:X}";
    }

    /// <summary>
    /// A system property value, equal to the string it holds.
    /// </summary>
    public sealed class SysProperty
    {
        private readonly string _value;

        public SysProperty(string value)
        {
            _value = value;
        }

        public static implicit operator string(SysProperty property) => property._value;
    }

    public class SysApiException : Exception
    {
        public SysApiException(string message) : base(message)
        {
        }
    }

    public interface IReadOnlyPropertyBag
    {
        /// <summary>
        /// The tag's value, or null when the bag does not hold it.
        /// </summary>
        object this[AttributeTag tag] { get; }

        /// <summary>
        /// The hardware experts (drivers), highest weighted first.
        /// </summary>
        IReadOnlyList<string> Experts { get; }

        IReadOnlyCollection<ServiceType> Services { get; }

        IsPresentStatus PresentStatus { get; }

        string UniqueName { get; }
    }

    public class PropertyBag : IReadOnlyPropertyBag
    {
        private readonly Dictionary<AttributeTag, object> _properties = new Dictionary<AttributeTag, object>();

        public object this[AttributeTag tag] => _properties.TryGetValue(tag, out var value) ? value : null;

        public IReadOnlyDictionary<AttributeTag, object> Properties => _properties;

        public List<string> Experts { get; } = new List<string>();

        IReadOnlyList<string> IReadOnlyPropertyBag.Experts => Experts;

        public HashSet<ServiceType> Services { get; } = new HashSet<ServiceType>();

        IReadOnlyCollection<ServiceType> IReadOnlyPropertyBag.Services => Services;

        public IsPresentStatus PresentStatus { get; set; }

        public string UniqueName { get; set; }

        public void SetProperty(AttributeTag tag, object value, bool persist) => _properties[tag] = value;

        public void DeleteProperty(AttributeTag tag) => _properties.Remove(tag);
    }

    public static class PropertyBagExtensions
    {
        public static T GetPropertyOrDefault<T>(this IReadOnlyPropertyBag bag, AttributeTag tag, T defaultValue)
            => bag[tag] is T value ? value : defaultValue;

        public static bool HasExpert(this IReadOnlyPropertyBag bag, string expert) => bag.Experts.Contains(expert);

        public static bool HasService(this IReadOnlyPropertyBag bag, ServiceType service) => bag.Services.Contains(service);

        public static bool ItemPresentStatusMatches(this IReadOnlyPropertyBag bag, IsPresentStatus status) => bag.PresentStatus == status;

        public static AttrBusType GetConnectsToBusType(this IReadOnlyPropertyBag bag)
            => (AttrBusType)bag.GetPropertyOrDefault(AttributeTag.ConnectsToBusType, 0);

        public static string GetDiscoveryAddressItemUniqueName(this IReadOnlyPropertyBag bag) => bag.UniqueName;
    }
}

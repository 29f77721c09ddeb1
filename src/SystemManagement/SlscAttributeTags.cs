/*
 * Declares the property-bag attribute tags for SLSC settings, each pairing a fixed numeric
 * identifier with a boolean or string property type; the SLSC resource change service reads and
 * writes bags through these tags.
 */
using NationalInstruments.SystemApi;

namespace NationalInstruments.Slsc.SystemDesign.SystemManagement
{
    internal static class SlscAttributeTags
    {
        public static readonly AttributeTag AddedToLocalConfiguration = new AttributeTag(0x21000000, PropertyType.BOOL);

        public static readonly AttributeTag Username = new AttributeTag(0x21001000, PropertyType.STRING);

        /// <summary>
        /// Username and Password are string tags and are written only on the creation path.
        /// </summary>
        public static readonly AttributeTag Password = new AttributeTag(0x21002000, PropertyType.STRING);

        public static readonly AttributeTag SupportWebServer = new AttributeTag(0x21003000, PropertyType.BOOL);

        public static readonly AttributeTag EnableWebServer = new AttributeTag(0x21004000, PropertyType.BOOL);
    }
}

/*
 * Exposes shared vector images; CreateVectorSource pairs this class's type with the
 * Resources/NineGridImages prefix and a file name to make each one.
 */
using System.ComponentModel;
using NationalInstruments.MetaDiagram.Design;

namespace NationalInstruments.Slsc.SystemDesign.SystemDiagram
{
    /// <summary>
    /// Bitmap and Vector images that are shared between feature plugins.
    /// </summary>
    public static class SlscCommandImages
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        internal static class ResourceInfo
        {
            public const string Prefix = "Resources/NineGridImages";
        }

        private static LazyVectorSource CreateVectorSource(string name)
            => new LazyVectorSource(typeof(SlscCommandImages), ResourceInfo.Prefix, name);

        /// <summary>
        /// Large image of the user permissions launch command.
        /// </summary>
        public static readonly LazyVectorSource SetUserPermissionsLarge = CreateVectorSource("User_32x32.xml");
    }
}

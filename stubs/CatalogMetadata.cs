// Stand-in for the host's API: the metadata that display infos add to catalog items, and the
// palette that the host builds from it.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Resources;
using NationalInstruments.MetaDiagram.SourceModel;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemDiagram.SourceModel;

namespace NationalInstruments.MetaDiagram.SourceModel
{
    /// <summary>
    /// Exports a display info, which adds metadata to the catalog item it is an addendum for.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddMetadataToCatalogAttribute : ExportAttribute
    {
        public const string AddendumContractName = "CatalogMetadataAddendum";

        public AddMetadataToCatalogAttribute(Type displayInfo) : base(AddendumContractName)
        {
        }
    }

    public interface ICatalogMetadataAddendum<TItem>
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WithContextHelpMetadataAttribute : Attribute
    {
        public WithContextHelpMetadataAttribute(string topic, string helpType)
        {
            Topic = topic;
            HelpType = helpType;
        }

        public string Topic { get; }

        public string HelpType { get; }
    }
}

namespace NationalInstruments.SystemDiagram.SourceModel
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WithDiagramIconsMetadataAttribute : Attribute
    {
        public string SearchIconPath { get; set; }

        public string PartsViewIconPath { get; set; }

        public string IconViewIconPath { get; set; }
    }
}

namespace NationalInstruments.SystemDiagram.Design
{
    /// <summary>
    /// Gives the named display info a palette entry; its name is the string with the given key in
    /// that type's assembly resources.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class WithPaletteDisplayInfoMetadataAttribute : Attribute
    {
        public WithPaletteDisplayInfoMetadataAttribute(Type displayInfo, string nameKey)
        {
            DisplayInfo = displayInfo;
            NameKey = nameKey;
        }

        public Type DisplayInfo { get; }

        public string NameKey { get; }

        public string SmallIconPath { get; set; }

        public string PaletteIconPath { get; set; }

        public Type ParentCategory { get; set; }

        public double Weight { get; set; }
    }
}

namespace NationalInstruments.SourceModel.Design
{
    public sealed class PaletteEntry
    {
        public string Name { get; set; }

        public Type Category { get; set; }

        public double Weight { get; set; }

        public WithDiagramIconsMetadataAttribute DiagramIcons { get; set; }

        public WithContextHelpMetadataAttribute ContextHelp { get; set; }

        public List<Type> Items { get; } = new List<Type>();
    }

    /// <summary>
    /// One entry per type that a WithPaletteDisplayInfoMetadata names; each display info puts the
    /// catalog item it is an addendum for under that entry.
    /// </summary>
    public sealed class Palette
    {
        public Palette(IEnumerable<object> displayInfos)
        {
            foreach (var displayInfo in displayInfos.Select(d => d.GetType()))
            {
                var info = (WithPaletteDisplayInfoMetadataAttribute)Attribute.GetCustomAttribute(displayInfo, typeof(WithPaletteDisplayInfoMetadataAttribute));
                if (!Entries.TryGetValue(info.DisplayInfo, out var entry))
                {
                    entry = Entries[info.DisplayInfo] = new PaletteEntry();
                }

                entry.Name = FindString(info.DisplayInfo, info.NameKey);
                entry.Category = info.ParentCategory;
                entry.Weight = info.Weight;
                entry.DiagramIcons = (WithDiagramIconsMetadataAttribute)Attribute.GetCustomAttribute(displayInfo, typeof(WithDiagramIconsMetadataAttribute));
                entry.ContextHelp = (WithContextHelpMetadataAttribute)Attribute.GetCustomAttribute(displayInfo, typeof(WithContextHelpMetadataAttribute));
                entry.Items.AddRange(displayInfo.GetInterfaces()
                    .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICatalogMetadataAddendum<>))
                    .Select(i => i.GetGenericArguments()[0]));
            }
        }

        public Dictionary<Type, PaletteEntry> Entries { get; } = new Dictionary<Type, PaletteEntry>();

        private static string FindString(Type type, string key)
            => type.Assembly.GetManifestResourceNames()
                .Where(n => n.EndsWith(".resources", StringComparison.Ordinal))
                .Select(n => new ResourceManager(n.Substring(0, n.Length - ".resources".Length), type.Assembly).GetString(key))
                .FirstOrDefault(s => s != null);
    }
}

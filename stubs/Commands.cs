// Stand-in for the host's API: commands, their builders, and the presentation context that
// records what a command content service adds to a configuration pane.
using System;
using System.Collections.Generic;
using NationalInstruments.Design;
using NationalInstruments.MetaDiagram.Design;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;

namespace NationalInstruments.Shell
{
    public interface ICommandEx
    {
        string LabelTitle { get; }

        string UniqueId { get; }

        double Weight { get; }

        bool IsEnabled(ISystemModelContent content, DocumentEditSite site);

        /// <summary>
        /// The checked state, or null for a command that is not checkable.
        /// </summary>
        bool? IsChecked(ISystemModelContent content);

        void Execute(ISystemModelContent content, DocumentEditSite site);
    }

    public interface ICommandPresentationContext
    {
        IDisposable AddConfigurationPaneContent();

        IDisposable AddGroup(ICommandEx group, WrapPanelLayoutFactory layout);

        void Add(ICommandEx command, CheckBoxFactory visual = null);
    }

    /// <summary>
    /// An entry of a presented pane: a command with its visual, or a group with its layout and children.
    /// </summary>
    public sealed class PresentedItem
    {
        public PresentedItem(ICommandEx command, string visual)
        {
            Command = command;
            Visual = visual;
        }

        public ICommandEx Command { get; }

        public string Visual { get; }

        public List<PresentedItem> Children { get; } = new List<PresentedItem>();
    }

    public sealed class CommandPresentationContext : ICommandPresentationContext
    {
        private readonly Stack<PresentedItem> _open = new Stack<PresentedItem>();

        public List<PresentedItem> Panes { get; } = new List<PresentedItem>();

        public IDisposable AddConfigurationPaneContent()
        {
            var pane = new PresentedItem(null, "configuration pane");
            Panes.Add(pane);
            return Open(pane);
        }

        public IDisposable AddGroup(ICommandEx group, WrapPanelLayoutFactory layout)
        {
            var item = new PresentedItem(group, layout.ToString());
            _open.Peek().Children.Add(item);
            return Open(item);
        }

        public void Add(ICommandEx command, CheckBoxFactory visual = null)
            => _open.Peek().Children.Add(new PresentedItem(command, visual?.ToString() ?? "button"));

        private IDisposable Open(PresentedItem item)
        {
            _open.Push(item);
            return new Scope(() => _open.Pop());
        }

        private sealed class Scope : IDisposable
        {
            private readonly Action _close;

            public Scope(Action close)
            {
                _close = close;
            }

            public void Dispose() => _close();
        }
    }
}

namespace NationalInstruments.Controls.Shell
{
    /// <summary>
    /// A plain command with a label, such as a group header; it is always enabled and does nothing.
    /// </summary>
    public class ShellRelayCommand : ICommandEx
    {
        public string LabelTitle { get; set; }

        public string UniqueId { get; set; }

        public double Weight { get; set; }

        public bool IsEnabled(ISystemModelContent content, DocumentEditSite site) => true;

        public bool? IsChecked(ISystemModelContent content) => null;

        public void Execute(ISystemModelContent content, DocumentEditSite site)
        {
        }
    }
}

namespace NationalInstruments.Design
{
    /// <summary>
    /// Where a command runs.
    /// </summary>
    public class DocumentEditSite
    {
        public bool IsOperationInProgress { get; set; }
    }

    public static class ContextHelpHelper
    {
        public static string CreateCommandHelpId(string domainId, string name) => domainId + "." + name;
    }
}

namespace NationalInstruments.MetaDiagram.Design
{
    public abstract class CommandContentService
    {
        public void CreateConfigurationPaneCommandContent(ICommandPresentationContext context, ISystemModelContent content)
            => CreateConfigurationPaneCommandContentCore(context, content);

        protected abstract void CreateConfigurationPaneCommandContentCore(ICommandPresentationContext context, ISystemModelContent content);
    }

    public sealed class WrapPanelLayoutFactory
    {
        public static readonly WrapPanelLayoutFactory ForConfigurationPane = new WrapPanelLayoutFactory("configuration pane wrap panel");
        public static readonly WrapPanelLayoutFactory ForConfigurationPaneCollapsed = new WrapPanelLayoutFactory("configuration pane wrap panel, collapsed");

        private readonly string _description;

        private WrapPanelLayoutFactory(string description)
        {
            _description = description;
        }

        public override string ToString() => _description;
    }

    public sealed class CheckBoxFactory
    {
        public static readonly CheckBoxFactory ForConfigurationPane = new CheckBoxFactory();

        public override string ToString() => "configuration pane check box";
    }

    /// <summary>
    /// An image kept in an assembly's resources as "PREFIX/NAME", loaded on demand.
    /// </summary>
    public sealed class LazyVectorSource
    {
        private readonly Type _type;
        private readonly string _resourceName;

        public LazyVectorSource(Type type, string prefix, string name)
        {
            _type = type;
            _resourceName = prefix + "/" + name;
        }

        public byte[] LoadToImage()
        {
            using var stream = _type.Assembly.GetManifestResourceStream(_resourceName)
                ?? throw new InvalidOperationException($"The image '{_resourceName}' is not in {_type.Assembly.GetName().Name}.");
            using var memory = new System.IO.MemoryStream();
            stream.CopyTo(memory);
            return memory.ToArray();
        }
    }
}

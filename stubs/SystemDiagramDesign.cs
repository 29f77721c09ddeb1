// Stand-in for the host's API: the system diagram's commands and their builders.
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Design;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemDiagram.Design
{
    public static class SystemDocumentCommands
    {
        public static readonly ICommandEx UserComments = new ShellRelayCommand { LabelTitle = "User Comments", UniqueId = "SystemDocument.UserComments" };
        public static readonly ICommandEx StatusButton = new ShellRelayCommand { LabelTitle = "Status", UniqueId = "SystemDocument.Status" };

        public static void AddSystemUserCommentsConfigurationContent(ICommandPresentationContext context, ISystemModelContent content)
            => context.Add(UserComments);

        public static void AddStatusButtonContent(ICommandPresentationContext context, ISystemModelContent content)
            => context.Add(StatusButton);
    }

    public static class AdvancedCommands
    {
        public static readonly ICommandEx Group = new ShellRelayCommand { LabelTitle = "Advanced", UniqueId = "SystemDocument.Advanced" };
    }

    public static class LaunchWebBrowserHelpers
    {
        public static List<Uri> LaunchedAddresses { get; } = new List<Uri>();

        /// <summary>
        /// Opens nothing: records the address and prints it.
        /// </summary>
        public static void LaunchWebBrowser(Uri address)
        {
            LaunchedAddresses.Add(address);
            Console.WriteLine($"web browser: {address}");
        }
    }

    /// <summary>
    /// A command on a model content, made by a command builder.
    /// </summary>
    public sealed class ContentCommand : ICommandEx
    {
        internal readonly List<Func<ISystemModelContent, bool>> DisabledWhen = new List<Func<ISystemModelContent, bool>>();

        public string LabelTitle { get; internal set; }

        public string UniqueId { get; internal set; }

        public double Weight { get; internal set; }

        public byte[] LargeImage { get; internal set; }

        internal DynamicPropertySymbol<bool> ReadWriteSymbol { get; set; }

        internal bool DisabledWhenValueNotFound { get; set; }

        internal bool DisabledWhenOperationInProgress { get; set; }

        internal bool DiscoveryContentRequired { get; set; }

        internal Action<ISystemModelContent, DocumentEditSite> Action { get; set; }

        public bool IsEnabled(ISystemModelContent content, DocumentEditSite site)
            => !(DisabledWhenOperationInProgress && site.IsOperationInProgress)
                && !(DiscoveryContentRequired && !content.IsDiscoveryContent)
                && !(DisabledWhenValueNotFound && !content.TryGetValue(ReadWriteSymbol, out _))
                && !DisabledWhen.Any(disabled => disabled(content));

        public bool? IsChecked(ISystemModelContent content)
            => ReadWriteSymbol == null ? null : content.CheckValueIsTrue(ReadWriteSymbol);

        /// <summary>
        /// Does nothing while disabled; a checkable command toggles its symbol, others run their action.
        /// </summary>
        public void Execute(ISystemModelContent content, DocumentEditSite site)
        {
            if (!IsEnabled(content, site))
            {
                return;
            }

            if (ReadWriteSymbol != null)
            {
                content.SetValue(ReadWriteSymbol, IsChecked(content) != true);
            }
            else
            {
                Action?.Invoke(content, site);
            }
        }
    }

    public abstract class ContentCommandBuilder<TBuilder>
        where TBuilder : ContentCommandBuilder<TBuilder>
    {
        protected ContentCommand Command { get; } = new ContentCommand();

        public TBuilder WithUniqueId(string domainId, string name)
        {
            Command.UniqueId = ContextHelpHelper.CreateCommandHelpId(domainId, name);
            return (TBuilder)this;
        }

        public TBuilder WithLabelTitle(string labelTitle)
        {
            Command.LabelTitle = labelTitle;
            return (TBuilder)this;
        }

        public TBuilder WithWeight(double weight)
        {
            Command.Weight = weight;
            return (TBuilder)this;
        }

        public TBuilder AsDisabledWhen(Func<ISystemModelContent, bool> disabled)
        {
            Command.DisabledWhen.Add(disabled);
            return (TBuilder)this;
        }

        public ICommandEx ToCommand() => Command;
    }

    public sealed class CheckableCommandBuilder : ContentCommandBuilder<CheckableCommandBuilder>
    {
        public CheckableCommandBuilder WithReadWriteSymbol(DynamicPropertySymbol<bool> symbol)
        {
            Command.ReadWriteSymbol = symbol;
            return this;
        }

        public CheckableCommandBuilder AsDisabledWhenValueNotFound()
        {
            Command.DisabledWhenValueNotFound = true;
            return this;
        }
    }

    public sealed class ContentActionCommandBuilder : ContentCommandBuilder<ContentActionCommandBuilder>
    {
        public ContentActionCommandBuilder WithLargeImageSource(byte[] image)
        {
            Command.LargeImage = image;
            return this;
        }

        public ContentActionCommandBuilder AsDisabledWhenOperationInProgress(bool disabled)
        {
            Command.DisabledWhenOperationInProgress = disabled;
            return this;
        }

        public ContentActionCommandBuilder WithDiscoveryContentRequired()
        {
            Command.DiscoveryContentRequired = true;
            return this;
        }

        public ContentActionCommandBuilder WithCommandAction(Action<ISystemModelContent, DocumentEditSite> action)
        {
            Command.Action = action;
            return this;
        }
    }

    public static class SystemModelContentExtensions
    {
        public static bool CheckValueIsTrue(this ISystemModelContent content, DynamicPropertySymbol<bool> symbol)
            => content.TryGetValue(symbol, out var value) && value;
    }
}

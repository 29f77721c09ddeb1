/*
 * Builds the configuration pane for an SLSC chassis from three commands held in static fields and
 * created once in the static constructor, so all instances share them.
 * CreateConfigurationPaneCommandContentCore puts the web-server checkbox in the settings group,
 * the user-permissions launcher in the collapsed advanced group, then the user comments content.
 * The launcher hands discovery content to LaunchUserPermissions, which opens a browser on the
 * chassis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.MetaDiagram.Design;
using NationalInstruments.Shell;
using NationalInstruments.Slsc.SystemDesign.Resources;
using NationalInstruments.Slsc.SystemDesign.SystemModel;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Slsc.SystemDesign.SystemDiagram
{
    /// <summary>
    /// Creates command content for an SLSC chassis.
    /// </summary>
    public class SlscChassisCommandContentService : CommandContentService
    {
        /// <summary>
        /// Prefix for the unique ids of the settings group and both commands.
        /// </summary>
        private const string DomainId = "SlscChassisCommandContentService";
        internal static readonly ICommandEx ToggleSlscServerCommand;
        internal static readonly ICommandEx LaunchUserPermissionsCommand;
        public static readonly ICommandEx SlscSettingsGroup;

        /// <inheritdoc />
        protected override void CreateConfigurationPaneCommandContentCore(ICommandPresentationContext context, ISystemModelContent content)
        {
            using (context.AddConfigurationPaneContent())
            {
                // Each using block scopes one group, so the command added inside it belongs to
                // that group only.
                using (context.AddGroup(SlscSettingsGroup, WrapPanelLayoutFactory.ForConfigurationPane))
                {
                    context.Add(ToggleSlscServerCommand, CheckBoxFactory.ForConfigurationPane);
                }

                // The collapsed layout puts the user permissions launcher in a section apart from
                // the settings group.
                using (context.AddGroup(AdvancedCommands.Group, WrapPanelLayoutFactory.ForConfigurationPaneCollapsed))
                {
                    context.Add(LaunchUserPermissionsCommand);
                }

                SystemDocumentCommands.AddSystemUserCommentsConfigurationContent(context, content);
            }
        }

        /// <summary>
        /// Action of LaunchUserPermissionsCommand; the builder requires discovery content, and site
        /// is not used here.
        /// </summary>
        private static void LaunchUserPermissions(ISystemModelContent discoveryContent, DocumentEditSite site)
        {
            // find address
            discoveryContent.TryGetValue(DiscoverySymbols.ConnectionIPAddress, out IReadOnlyList<IPAddress> addresses);
            discoveryContent.TryGetValue(DiscoverySymbols.ConnectionHostname, out string hostname);
            // Prefers the first discovered IP address and falls back to the hostname only when no
            // address list is present or it is empty; if both are missing nothing is opened.
            var address = addresses?.FirstOrDefault()?.ToString() ?? hostname;
            if (string.IsNullOrEmpty(address))
            {
                return;
            }

            // The page is always opened over plain HTTP at the fixed path web-config/users on the
            // resolved host; an IPv6 address is put in brackets.
            LaunchWebBrowserHelpers.LaunchWebBrowser(new UriBuilder(Uri.UriSchemeHttp, address) { Path = "web-config/users" }.Uri);
        }

        /// <summary>
        /// Runs once before the type is first used, so all three static commands exist before any
        /// pane adds them.
        /// </summary>
        static SlscChassisCommandContentService()
        {
            SlscSettingsGroup = new ShellRelayCommand
            {
                LabelTitle = LocalizedStrings.SlscSettingsCommandGroup_Name,
                UniqueId = ContextHelpHelper.CreateCommandHelpId(DomainId, nameof(SlscSettingsGroup)),
                Weight = 0.121,
            };

            // Disabled when SupportWebServer is not true and also when EnableWebServer is not
            // found, so the checkbox only edits EnableWebServer on a chassis that reports both.
            ToggleSlscServerCommand = new CheckableCommandBuilder()
                .WithUniqueId(DomainId, "ToggleSlscServer")
                .WithLabelTitle(LocalizedStrings.ToggleSlscServerCommand_Name)
                .WithWeight(0.750)
                .WithReadWriteSymbol(SlscSymbols.EnableWebServer)
                .AsDisabledWhen(content => !content.CheckValueIsTrue(SlscSymbols.SupportWebServer))
                .AsDisabledWhenValueNotFound()
                .ToCommand();

            // Enabled only with discovery content present and no operation in progress.
            LaunchUserPermissionsCommand = new ContentActionCommandBuilder()
                .WithUniqueId(DomainId, nameof(LaunchUserPermissions))
                .WithLabelTitle(LocalizedStrings.LaunchUserPermissionsCommandName)
                .WithLargeImageSource(SlscCommandImages.SetUserPermissionsLarge.LoadToImage())
                .WithWeight(.75)
                .AsDisabledWhenOperationInProgress(true)
                .WithDiscoveryContentRequired()
                .WithCommandAction(LaunchUserPermissions)
                .ToCommand();
        }
    }
}

/*
 * View model for a notifications window. It exposes an on/off switch stored in the settings
 * service, a visibility flag that depends on the program type, and HelpText. SetData builds
 * HelpText from a set of messages.
 */
namespace ValmeVan.Presentation.ViewModel {
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using System.Collections.Generic;
    using System.Text;
    using Microsoft.Win32;
    using System.Xml.Serialization;
    using ExportToExcelTools;
    using Domain.Repository;
    using Domain.Entities;
    using Domain.Models;
    using Domain.Models.Enums;
    using Domain.Models.DTO;
    using Presentation.Services;
    using Domain.Services;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;

    public class NotificationsViewModel : ScalableViewModel {

        /// <summary>
        /// Supplied by the constructor; it holds the notifications switch, so the view model keeps
        /// no copy of that value.
        /// </summary>
        private SettingsService _settings;

        public const string IsNotificationsEnabledPropertyName = "IsNotificationsEnabled";
        /// <summary>
        /// Reads and writes straight through to the settings service on every access, so the value
        /// persists beyond this window.
        /// </summary>
        public bool IsNotificationsEnabled {
            get {
                return _settings.IsNotificationsEnabled();
            }

            set {
                _settings.IsNotificationsEnabled(value);
                RaisePropertyChanged(IsNotificationsEnabledPropertyName);
            }
        }
        /// <summary>
        /// Visible only when the program type is Chop, collapsed for any other type. No change
        /// notification is raised, so it is read once when the binding evaluates.
        /// </summary>
        public Visibility IsVisibleOnlyInChop {
            get {
                if (ProgramContext.ProgramType != ProgramTypes.Chop) {
                    return Visibility.Collapsed;
                } else {
                    return Visibility.Visible;
                }
            }
        }

        public const string HelpTextPropertyName = "HelpText";
        private string _helpText = "";
        public string HelpText {
            get {
                return _helpText;
            }

            set {
                if (_helpText == value) {
                    return;
                }

                var oldValue = _helpText;
                _helpText = value;
                RaisePropertyChanged(HelpTextPropertyName);
            }
        }        

        public NotificationsViewModel(SettingsService settings) {
            _settings = settings;
        }

        /// <summary>
        /// Joins the message values in dictionary enumeration order and ignores the keys. For two
        /// messages the text is a header, the first value, a blank line, a dashed line, a blank
        /// line, a header and the second value. An empty dictionary yields an empty HelpText.
        /// </summary>
        public void SetData(Dictionary<string, string> messages) {
            var help = new StringBuilder();
            var first = true;

            foreach (var item in messages) {
                // The first flag puts the separator only between messages, never before the first
                // one.
                if (!first) {
                    help.AppendLine("");
                    help.AppendLine("--------------------------");
                    help.AppendLine("");
                } else {
                    first = false;
                }
                help.AppendLine("Сообщение:");
                help.AppendLine(item.Value);
            }

            HelpText = help.ToString();
        }
    }
}

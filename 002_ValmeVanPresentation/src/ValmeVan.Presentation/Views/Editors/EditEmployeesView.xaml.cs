/*
 * Code-behind for an employees editor window that closes on its view model's close notification
 * and filters keyboard input for three text fields. For each field, a key-down handler drops the
 * space key, and a text-input handler drops text that does not parse as an integer. The third
 * field also accepts a minus sign.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;

namespace ValmeVan.Presentation.Views.Editors
{
    public partial class EditEmployeesView : Window
    {
        public EditEmployeesView()
        {
            InitializeComponent();
            // Only a notification whose sender is the current DataContext and whose text is
            // "CloseWindowBoundToMe" closes this window.
            Messenger.Default.Register<NotificationMessage>(this, nm =>
                                                                { if(nm.Sender == DataContext) 
                                                                    if(nm.Notification == "CloseWindowBoundToMe") 
                                                                        Close(); 
                                                                }
                );
        }
        /// <summary>
        /// Marking the space key handled at the key stage stops it from being entered, so it is not
        /// left to the text-input filter.
        /// </summary>
        private void Seria_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// e.Text is parsed as a whole: "7" parses and is kept, while "a" fails, so Handled is set
        /// and the character is dropped.
        /// </summary>
        private void Seria_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            int digit;

            if (!int.TryParse(e.Text, out digit))
            {
                e.Handled = true;
            }
        }

        private void Nomdocstr_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void Nomdocstr_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            int digit;

            if (!int.TryParse(e.Text, out digit))
            {
                e.Handled = true;
            }
        }
        /// <summary>
        /// This applies the same space blocking as the other two fields, for the field whose text
        /// filter also allows "-".
        /// </summary>
        private void Vidana_code_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        private void Vidana_code_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            int digit;

            if (!int.TryParse(e.Text, out digit))
            {
                // int.TryParse("-") fails on its own, so the minus sign needs this exception; any
                // other non-numeric text is still dropped.
                if (e.Text != "-")
                e.Handled = true;
            }
        }
    }
}

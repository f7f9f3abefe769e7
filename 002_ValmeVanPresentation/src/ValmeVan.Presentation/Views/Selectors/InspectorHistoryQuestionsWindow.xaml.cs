/*
 * Routes two window events to an InspectorHistoryQuestionsViewModel held as DataContext:
 * Ctrl+Enter runs its confirm command, and it can veto closing.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using ValmeVan.Presentation.ViewModel.Selectors;

namespace ValmeVan.Presentation.Views.Selectors
{
    /// <summary>
    /// Interaction logic for InspectorHistoryQuestionsWindow.xaml
    /// </summary>
    public partial class InspectorHistoryQuestionsWindow : Window
    {
        public InspectorHistoryQuestionsWindow()
        {
            InitializeComponent();
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Modifiers must equal Control exactly, so Ctrl+Shift+Enter does not confirm.
            if ((e.KeyboardDevice.Modifiers == ModifierKeys.Control) && (e.Key == Key.Return))
            {
                var viewModel = DataContext as InspectorHistoryQuestionsViewModel;
                if (viewModel != null)
                    viewModel.ConfirmCommand.Execute(null);
            }
        }

        private void InspectorHistoryQuestionsWindow_OnClosing(object sender, CancelEventArgs e)
        {
            var viewModel = DataContext as InspectorHistoryQuestionsViewModel;

            // If the view model says it cannot close, closing is cancelled unless the user
            // confirms the cancel question; any other DataContext lets the window close.
            if ((viewModel != null) && (!viewModel.CanClose))
                e.Cancel = !viewModel.AskConfirmCancelQuestion();
        }
    }
}

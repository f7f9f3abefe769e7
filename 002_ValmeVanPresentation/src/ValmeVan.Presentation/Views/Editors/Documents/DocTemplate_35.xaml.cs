/*
 * WPF document editor view that, once loaded, runs its view model's protocol check with false, but
 * only when the document is new.
 */
using System.Windows.Controls;
using ValmeVan.Presentation.ViewModel.Editors;

namespace ValmeVan.Presentation.Views.Editors.Documents
{
    public partial class DocTemplate_35 : UserControl
    {
        public DocTemplate_35()
        {
            InitializeComponent();
            // Deferring to Loaded lets the view read its DataContext, which is usually inherited
            // and set after construction.
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            var viewmodel = DataContext as EditDocumentsViewModel;
            if (viewmodel.IsNew) viewmodel.CheckAktPpInProtocols(false);
        }
    }
}

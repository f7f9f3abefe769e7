/*
 * Code-behind that loads the XAML, then binds selectObjType to the SecObjTypeVM of a
 * SecuredObjectsViewModel data context.
 */
using System.Windows.Controls;
using ValmeVan.Presentation.ViewModel.Details;

namespace ValmeVan.Presentation.Views.Details
{
    /// <summary>
    /// Interaction logic for SecuredObjectsView.xaml
    /// </summary>
    public partial class SecuredObjectsView : UserControl
    {
        public SecuredObjectsView()
        {
            InitializeComponent();
            // The type check skips the reassignment when DataContext is null or another type,
            // rather than throwing.
            if (DataContext is SecuredObjectsViewModel)
                selectObjType.DataContext = (DataContext as SecuredObjectsViewModel).SecObjTypeVM;
        }
    }
}

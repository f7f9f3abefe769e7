/*
 * Code-behind that loads the control's XAML and hands selectObjType the SecObjTypeVM of a
 * SecuredObjectsOtherViewModel data context.
 */
using System.Windows.Controls;
using ValmeVan.Presentation.ViewModel.Details;

namespace ValmeVan.Presentation.Views.Details
{
    /// <summary>
    /// Interaction logic for SecuredObjectsOtherView.xaml
    /// </summary>
    public partial class SecuredObjectsOtherView : UserControl
    {
        public SecuredObjectsOtherView()
        {
            InitializeComponent();
            // Only a DataContext already present when the constructor runs is seen here; otherwise
            // selectObjType keeps its inherited context.
            if (DataContext is SecuredObjectsOtherViewModel)
                selectObjType.DataContext = (DataContext as SecuredObjectsOtherViewModel).SecObjTypeVM;
        }
    }
}

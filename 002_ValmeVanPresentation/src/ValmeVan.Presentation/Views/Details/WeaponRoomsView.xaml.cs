using System.Windows.Controls;

namespace ValmeVan.Presentation.Views.Details
{
    /// <summary>
    /// КХО
    /// </summary>
    public partial class WeaponRoomsView : UserControl
    {
        public WeaponRoomsView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace ValmeVan.Presentation.Views.Details
{
    /// <summary>
    /// Адреса
    /// </summary>
    public partial class AddressesView : UserControl
    {
        public AddressesView()
        {
            InitializeComponent();
        }
    }
}

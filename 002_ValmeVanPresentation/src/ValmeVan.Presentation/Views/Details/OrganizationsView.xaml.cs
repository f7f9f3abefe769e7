using System.Windows.Controls;

namespace ValmeVan.Presentation.Views.Details
{
    /// <summary>
    /// Организации
    /// </summary>
    public partial class OrganizationsView : UserControl
    {
        public OrganizationsView()
        {
            InitializeComponent();
        }
    }
}

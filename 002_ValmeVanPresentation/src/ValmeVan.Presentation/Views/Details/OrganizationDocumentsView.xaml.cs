using System.Windows.Controls;

namespace ValmeVan.Presentation.Views.Details
{
    /// <summary>
    /// Документы организации
    /// </summary>
    public partial class OrganizationDocumentsView : UserControl
    {
        public OrganizationDocumentsView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace ValmeVan.Presentation.Views.Details
{
    /// <summary>
    /// Документы
    /// </summary>
    public partial class DocumentsView : UserControl
    {
        public DocumentsView()
        {
            InitializeComponent();
        }
    }
}

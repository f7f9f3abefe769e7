using System.Windows.Controls;

namespace ValmeVan.Presentation.Views.Details
{
    /// <summary>
    /// Документы подразделения
    /// </summary>
    public partial class BellatorDocumentsView : UserControl
    {
        public BellatorDocumentsView()
        {
            InitializeComponent();
        }
    }
}

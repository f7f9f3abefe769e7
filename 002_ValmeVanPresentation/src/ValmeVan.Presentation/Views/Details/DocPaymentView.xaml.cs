using System.Windows;

namespace ValmeVan.Presentation.Views.Details
{
    /// <summary>
    /// Оплата документа
    /// </summary>
    public partial class DocPaymentView : Window
    {
        public DocPaymentView()
        {
            InitializeComponent();
        }
    }
}

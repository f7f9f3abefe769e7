using System.Windows.Controls;

namespace ValmeVan.Presentation.Views.Details
{
    /// <summary>
    /// Клиенты
    /// </summary>
    public partial class ClientsView : UserControl
    {
        public ClientsView()
        {
            InitializeComponent();
        }
    }
}

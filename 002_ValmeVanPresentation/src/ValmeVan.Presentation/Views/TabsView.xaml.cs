using System.Windows.Controls;

namespace ValmeVan.Presentation.Views
{
    /// <summary>
    /// Вкладки списков реестра организаций
    /// </summary>
    public partial class TabsView : UserControl
    {
        public TabsView()
        {
            InitializeComponent();
        }
    }
}

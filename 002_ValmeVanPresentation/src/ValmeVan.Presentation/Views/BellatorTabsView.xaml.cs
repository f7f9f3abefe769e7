using System.Windows.Controls;

namespace ValmeVan.Presentation.Views
{
    /// <summary>
    /// Вкладки подразделений ЛРР
    /// </summary>
    public partial class BellatorTabsView : UserControl
    {
        public BellatorTabsView()
        {
            InitializeComponent();
        }
    }
}

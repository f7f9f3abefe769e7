using System.Windows.Controls;

namespace ValmeVan.Presentation.UserControls
{
    /// <summary>
    /// Список реестра (таблица, команды, дочернее содержимое) для вью модели DetailsBaseViewModel&lt;T&gt;
    /// </summary>
    public partial class DetailsBaseView : UserControl
    {
        public DetailsBaseView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace ValmeVan.Presentation.Views.Details
{
    /// <summary>
    /// Оружие
    /// </summary>
    public partial class WeaponsView : UserControl
    {
        public WeaponsView()
        {
            InitializeComponent();
        }
    }
}

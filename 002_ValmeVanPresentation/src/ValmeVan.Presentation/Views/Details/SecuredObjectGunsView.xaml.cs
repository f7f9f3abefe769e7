using System.Windows.Controls;

namespace ValmeVan.Presentation.Views.Details
{
    /// <summary>
    /// Оружие на объекте
    /// </summary>
    public partial class SecuredObjectGunsView : UserControl
    {
        public SecuredObjectGunsView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;

namespace ValmeVan.Presentation.Views.Details
{
    /// <summary>
    /// Учредители
    /// </summary>
    public partial class FoundersView : UserControl
    {
        public FoundersView()
        {
            InitializeComponent();
        }
    }
}

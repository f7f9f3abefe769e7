using System.Windows.Controls;

namespace ValmeVan.Presentation.Views.Details
{
    /// <summary>
    /// Примечания
    /// </summary>
    public partial class AnnotationsView : UserControl
    {
        public AnnotationsView()
        {
            InitializeComponent();
        }
    }
}

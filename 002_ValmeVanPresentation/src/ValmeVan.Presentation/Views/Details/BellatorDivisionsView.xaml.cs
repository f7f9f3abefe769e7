/*
 * Code-behind that only loads the control's XAML layout when constructed.
 */
using System.Windows.Controls;

namespace ValmeVan.Presentation.Views.Details
{
    public partial class BellatorDivisionsView : UserControl
    {
        public BellatorDivisionsView()
        {
            InitializeComponent();
        }
    }
}

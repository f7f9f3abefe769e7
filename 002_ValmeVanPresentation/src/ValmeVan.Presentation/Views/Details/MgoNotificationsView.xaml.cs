using System.Windows;

namespace ValmeVan.Presentation.Views.Details
{
    /// <summary>
    /// Уведомления МГО
    /// </summary>
    public partial class MgoNotificationsView : Window
    {
        public MgoNotificationsView()
        {
            InitializeComponent();
        }
    }
}

using System.Windows.Controls;
using System.Windows.Input;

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

        /// <summary>
        /// Выделенные строки таблицы передаются вью модели (SelectionChangedCommand)
        /// </summary>
        private void EntitiesGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource != EntitiesGrid || DataContext == null)
                return;
            var property = DataContext.GetType().GetProperty("SelectionChangedCommand");
            var command = property != null ? property.GetValue(DataContext) as ICommand : null;
            if (command != null)
                command.Execute(EntitiesGrid.SelectedItems);
        }
    }
}

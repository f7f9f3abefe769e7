using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValmeVan.Presentation.UserControls
{
    /// <summary>
    /// Таблица списков (выделение/снятие выделения всех строк командой SelectClearAllRowsCommand);
    /// выделенные строки при каждом изменении выделения передаются команде SelectionChangedCommand вью модели
    /// </summary>
    public class DataGridExtended : DataGrid
    {
        public static readonly DependencyProperty SelectionChangedCommandProperty =
            DependencyProperty.Register(nameof(SelectionChangedCommand), typeof(ICommand), typeof(DataGridExtended));

        public ICommand SelectionChangedCommand
        {
            get { return (ICommand)GetValue(SelectionChangedCommandProperty); }
            set { SetValue(SelectionChangedCommandProperty, value); }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            if (SelectionChangedCommand != null)
                SelectionChangedCommand.Execute(SelectedItems);
        }
    }
}

using System.Windows.Controls;

namespace ValmeVan.Presentation.UserControls
{
    /// <summary>
    /// Таблица списков (выделение/снятие выделения всех строк командой SelectClearAllRowsCommand)
    /// </summary>
    public class DataGridExtended : DataGrid
    {
    }
}

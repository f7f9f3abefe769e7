namespace ValmeVan.Presentation.Views
{
  /// <summary>
  /// Выбор видимых колонок таблицы
  /// </summary>
  public partial class SelectColumnsWindow
  {
    public SelectColumnsWindow()
    {
      InitializeComponent();
    }
  }
}

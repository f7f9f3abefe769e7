namespace ValmeVan.Presentation.Views
{
  /// <summary>
  /// Выбор файла Excel для обработки
  /// </summary>
  public partial class SelectFileForActionWindow
  {
    public SelectFileForActionWindow()
    {
      InitializeComponent();
    }
  }
}

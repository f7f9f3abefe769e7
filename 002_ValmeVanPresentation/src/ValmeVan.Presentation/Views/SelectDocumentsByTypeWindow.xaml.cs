namespace ValmeVan.Presentation.Views
{
  /// <summary>
  /// Выбор документа заданного типа
  /// </summary>
  public partial class SelectDocumentsByTypeWindow
  {
    public SelectDocumentsByTypeWindow()
    {
      InitializeComponent();
    }
  }
}

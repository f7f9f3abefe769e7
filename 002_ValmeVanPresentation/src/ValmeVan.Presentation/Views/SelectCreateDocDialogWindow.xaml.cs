namespace ValmeVan.Presentation.Views
{
  /// <summary>
  /// Выбор типа создаваемого документа
  /// </summary>
  public partial class SelectCreateDocDialogWindow
  {
    public SelectCreateDocDialogWindow()
    {
      InitializeComponent();
    }
  }
}

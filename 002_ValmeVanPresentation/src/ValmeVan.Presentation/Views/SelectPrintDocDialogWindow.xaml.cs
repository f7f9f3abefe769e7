namespace ValmeVan.Presentation.Views
{
  /// <summary>
  /// Выбор шаблона для печати
  /// </summary>
  public partial class SelectPrintDocDialogWindow
  {
    public SelectPrintDocDialogWindow()
    {
      InitializeComponent();
    }
  }
}

namespace ValmeVan.Presentation.Views
{
  /// <summary>
  /// Выбор типа создаваемого адреса
  /// </summary>
  public partial class SelectCreateAddrDialogWindow
  {
    public SelectCreateAddrDialogWindow()
    {
      InitializeComponent();
    }
  }
}

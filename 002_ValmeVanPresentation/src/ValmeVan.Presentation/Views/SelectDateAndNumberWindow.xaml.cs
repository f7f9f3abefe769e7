namespace ValmeVan.Presentation.Views
{
  /// <summary>
  /// Выбор даты и номера
  /// </summary>
  public partial class SelectDateAndNumberWindow
  {
    public SelectDateAndNumberWindow()
    {
      InitializeComponent();
    }
  }
}

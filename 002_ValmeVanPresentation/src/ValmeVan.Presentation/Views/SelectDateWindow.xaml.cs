namespace ValmeVan.Presentation.Views
{
  /// <summary>
  /// Выбор даты
  /// </summary>
  public partial class SelectDateWindow
  {
    public SelectDateWindow()
    {
      InitializeComponent();
    }
  }
}

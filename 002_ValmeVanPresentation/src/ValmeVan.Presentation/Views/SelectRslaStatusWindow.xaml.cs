namespace ValmeVan.Presentation.Views
{
  /// <summary>
  /// Выбор статуса, проставляемого РСЛА при обработке заключений (аннулирований)
  /// </summary>
  public partial class SelectRslaStatusWindow
  {
    public SelectRslaStatusWindow()
    {
      InitializeComponent();
    }
  }
}

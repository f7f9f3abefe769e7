namespace ValmeVan.Presentation.Views
{
  /// <summary>
  /// Параметры загрузки из XML АИПС
  /// </summary>
  public partial class SelectAipsLoadSettingsWindow
  {
    public SelectAipsLoadSettingsWindow()
    {
      InitializeComponent();
    }
  }
}

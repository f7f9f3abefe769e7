namespace ValmeVan.Presentation.Views
{
  /// <summary>
  /// Параметры выгрузки в АИПС Оружие
  /// </summary>
  public partial class SelectAipsOrujieUploadSettingsWindow
  {
    public SelectAipsOrujieUploadSettingsWindow()
    {
      InitializeComponent();
    }
  }
}

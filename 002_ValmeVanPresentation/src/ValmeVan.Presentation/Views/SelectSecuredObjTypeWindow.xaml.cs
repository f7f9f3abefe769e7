namespace ValmeVan.Presentation.Views
{
  /// <summary>
  /// Выбор типа охраняемого объекта
  /// </summary>
  public partial class SelectSecuredObjTypeWindow
  {
    public SelectSecuredObjTypeWindow()
    {
      InitializeComponent();
    }
  }
}

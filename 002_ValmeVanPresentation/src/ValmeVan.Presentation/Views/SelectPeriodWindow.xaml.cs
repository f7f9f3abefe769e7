namespace ValmeVan.Presentation.Views
{
  /// <summary>
  /// Выбор периода (дата начала и дата окончания)
  /// </summary>
  public partial class SelectPeriodWindow
  {
    public SelectPeriodWindow()
    {
      InitializeComponent();
    }
  }
}

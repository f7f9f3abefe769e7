namespace ValmeVan.Presentation.Views
{
  /// <summary>
  /// Окно хода обновления базы данных (показывается окном входа)
  /// </summary>
  public partial class DbUpdatesWindow
  {
    public DbUpdatesWindow()
    {
      InitializeComponent();
    }

    public void SetMessage(string message)
    {
      MessageText.Text = message;
    }
  }
}

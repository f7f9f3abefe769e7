namespace ValmeVan.Presentation.Views
{
  /// <summary>
  /// Выбор типа создаваемой КХО
  /// </summary>
  public partial class SelectCreateWeaponRoomDialogWindow
  {
    public SelectCreateWeaponRoomDialogWindow()
    {
      InitializeComponent();
    }
  }
}

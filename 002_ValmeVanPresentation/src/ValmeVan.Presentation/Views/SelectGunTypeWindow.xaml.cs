namespace ValmeVan.Presentation.Views
{
  using System.Windows;
  using System.Windows.Input;

  /// <summary>
  /// Выбор модели оружия
  /// </summary>
  public partial class SelectGunTypeWindow
  {
    public SelectGunTypeWindow()
    {
      InitializeComponent();
    }

    private void Selector_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      // команда модели (Tag дерева) получает аргументы события
      ((ICommand)((FrameworkElement)sender).Tag).Execute(e);
    }
  }
}

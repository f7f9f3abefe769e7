namespace ValmeVan.Presentation.Views
{
  using System.Windows;
  using System.Windows.Input;

  /// <summary>
  /// Выбор региона
  /// </summary>
  public partial class SelectAddressWindow
  {
    public SelectAddressWindow()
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

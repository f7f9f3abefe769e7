/*
 * User control that exposes the chosen mgo_tip_oh through the SelectedCode dependency property. In
 * the constructor, that property is bound two-way to SelectedItem on the DataContext. The clear
 * button sets it to null. A change of tree view selection runs the command stored in the tree's
 * Tag.
 */
namespace ValmeVan.Presentation.Views
{
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;

  public partial class SelectSecuredObjTypeView
  {
    #region SelectedCodeProperty dependency properyty

    public const string SelectedCodePropertyName = "SelectedCode";

    public Domain.Entities.mgo_tip_oh SelectedCode
    {
      get { return (Domain.Entities.mgo_tip_oh)GetValue(SelectedCodeProperty); }
      set { SetValue(SelectedCodeProperty, value); }
    }

    public static readonly DependencyProperty SelectedCodeProperty =
      DependencyProperty.Register(SelectedCodePropertyName, typeof(Domain.Entities.mgo_tip_oh), typeof(SelectSecuredObjTypeView),
                                    new UIPropertyMetadata(null));

    #endregion

    public SelectSecuredObjTypeView()
    {
      InitializeComponent();

      // The binding has no Source, so it resolves against the DataContext. TwoWay mode writes
      // changes back to SelectedItem.
      var bnd = new Binding("SelectedItem");
      bnd.Mode = BindingMode.TwoWay;
      SetBinding(SelectedCodeProperty, bnd);
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
      // Through the two-way binding, this null also clears SelectedItem on the DataContext.
      SelectedCode = null;
    }

    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// The cast throws unless the sender's Tag holds an ICommand.
    /// </summary>
    private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      ((System.Windows.Input.ICommand)((FrameworkElement)sender).Tag).Execute(e);
    }

  }
}

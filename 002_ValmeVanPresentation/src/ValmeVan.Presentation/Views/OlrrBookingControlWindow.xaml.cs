/*
 * Code-behind for a grid of bookings whose selected rows are passed to the view model's confirm
 * and cancel commands. Both buttons are enabled only while at least one row is selected. A header
 * checkbox selects or clears all rows, and clicks on a first-column checkbox cell toggle it
 * directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValmeVan.Domain.Models.DTO;

namespace ValmeVan.Presentation.Views
{
	/// <summary>
	/// Interaction logic for OlrrBookingControlWindow.xaml
	/// </summary>
	public partial class OlrrBookingControlWindow
	{
		public OlrrBookingControlWindow()
		{
			InitializeComponent();
			// Runs the handler once with a null event, so the buttons' enabled state matches the
			// initial selection.
			SourceGrid_SelectionChanged(this, null);
		}

		private void ButtonSelectAll_OnClick(object sender, RoutedEventArgs e)
		{
			var x = sender as CheckBox;
			if (x == null) return;

			// IsChecked is nullable, and the null state does nothing.
			if (x.IsChecked == true)
				SourceGrid.SelectAllCells();

			if (x.IsChecked == false)
				SourceGrid.UnselectAll();
		}

		public List<BookingForOlrrControl> SelectedBookings
		{
			get
			{
				var result = new List<BookingForOlrrControl>();
				foreach (var item in SourceGrid.SelectedItems)
				{
					result.Add((BookingForOlrrControl)item);
				}
				return result;
			}
		}

		private void SourceGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var canConfirm = SelectedBookings.Any();
			ConfirmBtn.IsEnabled = CancelBtn.IsEnabled = canConfirm;
		}

		private void UIElement_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			var x = sender as DataGridCell;
			if (x != null && x.Column.DisplayIndex == 0 && x.Content is CheckBox)
			{
				// Stops further routing of the click, then flips the checkbox itself.
				e.Handled = true;
				var chkBox = x.Content as CheckBox;
				chkBox.IsChecked = !chkBox.IsChecked;
			}
		}

		private void ConfirmBtn_Click(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show("Подтверждаете?", "Подтверждение", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
				((ViewModel.OlrrBookingControlViewModel)DataContext).ConfirmCommand.Execute(SelectedBookings);
		}

		private void CancelBtn_Click(object sender, RoutedEventArgs e)
		{
			if (MessageBox.Show("Подтверждаете отмену?", "Отмена", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
				((ViewModel.OlrrBookingControlViewModel)DataContext).CancelCommand.Execute(SelectedBookings);
		}
	}
}

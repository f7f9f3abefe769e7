/*
 * View model for a booking review dialog. It loads the current user's bookings into an observable
 * collection. The confirm and cancel commands take a list of selected bookings, send each decision
 * to the exchange service, and then reload the table.
 */
namespace ValmeVan.Presentation.ViewModel {
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.Collections.Generic;
    using Domain.Repository;

    using Domain.Services;
    using System.Collections.ObjectModel;
    using Domain.Models.DTO;
    using Presentation.Services;

    public class OlrrBookingControlViewModel : ScalableViewModel {

        public RelayCommand RefreshCommand { get; private set; }
        public RelayCommand<List<BookingForOlrrControl>> ConfirmCommand { get; private set; }
        public RelayCommand<List<BookingForOlrrControl>> CancelCommand { get; private set; }
        public RelayCommand CloseCommand { get; private set; }

        /// <summary>
        /// Filled in place by RefreshTable, so the bound grid sees each Clear and Add as collection
        /// changes.
        /// </summary>
        public ObservableCollection<BookingForOlrrControl> Bookings { get; set; }

        /// <summary>
        /// The table is loaded at once, so construction already calls the exchange service.
        /// </summary>
        public OlrrBookingControlViewModel() {
            Bookings = new ObservableCollection<BookingForOlrrControl>();
            CloseCommand = new RelayCommand(() => App.Current.WndManager.CloseCurrentActiveDialog());
            ConfirmCommand = new RelayCommand<List<BookingForOlrrControl>>(Confirm);
            CancelCommand = new RelayCommand<List<BookingForOlrrControl>>(Cancel);
            RefreshCommand = new RelayCommand(RefreshTable);

            RefreshTable();
        }

        /// <summary>
        /// Sends one confirmation per booking, with true as the decision and an empty comment, then
        /// reloads so that handled bookings reflect their new state.
        /// </summary>
        void Confirm(List<BookingForOlrrControl> bookings) {
            foreach (var b in bookings) {
                // The unit id here comes from App.Current.CurrentUvd, while RefreshTable uses
                // ProgramContext.CurrentUser.
                ExchangeService.ConfirmOrCancelBooking(b.BookingId, true, "", App.Current.CurrentUvd.UidUvd);
            }
            RefreshTable();
        }

        void Cancel(List<BookingForOlrrControl> bookings) {
            foreach (var b in bookings) {
                ExchangeService.ConfirmOrCancelBooking(b.BookingId, false, "", App.Current.CurrentUvd.UidUvd);
            }
            RefreshTable();
        }

        /// <summary>
        /// Clears before loading, so the grid shows only the latest server result. If the user has
        /// no unit id, Guid.Empty is sent.
        /// </summary>
        void RefreshTable() {
            Bookings.Clear();
            Guid uidUvd = ProgramContext.CurrentUser.UidUvd ?? Guid.Empty;
            foreach (var item in ExchangeService.GetBookingsForOlrrControl(uidUvd)) {
                Bookings.Add(item);
            }
        }
    }
}

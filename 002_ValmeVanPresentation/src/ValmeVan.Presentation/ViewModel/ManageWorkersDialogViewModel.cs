/*
 * Hosts a WorkersViewModel for a workers dialog and closes that dialog by sending a message rather
 * than through the window manager. WorkersVm is assigned from outside, and its setter raises a
 * change only when it gets a different instance. CloseCommand sends a NotificationMessage on the
 * default Messenger with this view model as sender and the text CloseWindowBoundToMe. Whichever
 * listener receives that message does the closing.
 */
namespace ValmeVan.Presentation.ViewModel
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using ValmeVan.Presentation.ViewModel.Details;

    public class ManageWorkersDialogViewModel : ScalableViewModel
    {
        public RelayCommand CloseCommand { get; private set; }
        #region Data
        #endregion

        #region binding properties

        public const string WorkersVmPropertyName = "WorkersVm";

        private WorkersViewModel _mworkers;

        /// <summary>
        /// Вьюмодель работников для работы с работниками
        /// </summary>
        public WorkersViewModel WorkersVm
        {
            get
            {
                return _mworkers;
            }

            set
            {
                if (_mworkers == value)
                {
                    return;
                }

                var oldValue = _mworkers;
                _mworkers = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(WorkersVmPropertyName);
            }
        }

        #endregion

        #region Constructors
        public ManageWorkersDialogViewModel()
        {
            CloseCommand = new RelayCommand(
                () =>
                {
                    Messenger.Default.Send(new NotificationMessage(this, "CloseWindowBoundToMe"));
                });
        }
        #endregion
    }
}

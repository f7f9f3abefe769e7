/*
 * Backs the "new history" dialog with one command that closes it by messaging rather than by
 * calling the window directly.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using AutoMapper;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace ValmeVan.Presentation.ViewModel
{
    public class AddHistoryDialogViewModel : ScalableViewModel
    {
        /// <summary>
        /// Команда - закрыть окно "новая история"
        /// </summary>
        public RelayCommand CloseCommand { get; private set; }

        public AddHistoryDialogViewModel()
        {
            // Sends a NotificationMessage with this instance as sender and the text
            // "CloseWindowBoundToMe" over the default MvvmLight messenger, so a listener can match
            // both.
            this.CloseCommand = new RelayCommand(() => Messenger.Default.Send(new NotificationMessage(this, "CloseWindowBoundToMe")));
        }
    }
}

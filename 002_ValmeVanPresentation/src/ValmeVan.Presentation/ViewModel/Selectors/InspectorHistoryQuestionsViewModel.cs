/*
 * Backs a dialog that lists proposed property changes for an organization (entity, property, old
 * and new value) and lets the user apply them or drop them. Confirm asks a yes/no question, passes
 * the whole Items list to the downloader's ApplyInspectorChanges and then closes the active
 * dialog. Cancel asks its own question and only closes the dialog. Both set CanClose to true
 * before closing.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Models.HistoryDataForInspector;
using ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop;

namespace ValmeVan.Presentation.ViewModel.Selectors
{
    public class InspectorHistoryQuestionsViewModel : ScalableViewModel
    {
        private readonly FromChopToBellatorDownloader _fromChopToBellatorDownloader;

        /// <summary>
        /// Stays false until the user confirms one of the two commands, which set it to true just
        /// before the active dialog is closed.
        /// </summary>
        public bool CanClose { get; set; }

        #region OrgName

        public const string OrgNamePropertyName = "OrgName";

        private string _orgName = "";

        public string OrgName
        {
            get { return _orgName; }
            set
            {
                if (_orgName == value)
                {
                    return;
                }

                _orgName = value;
                RaisePropertyChanged(OrgNamePropertyName);
            }
        }

        #endregion

        #region Items

        public const string ItemsPropertyName = "Items";

        private List<UpdateQuestionData> _items = new List<UpdateQuestionData>();

        public List<UpdateQuestionData> Items
        {
            get { return _items; }
            set
            {
                // Compares references only, so assigning a new list with the same contents still
                // raises a change notification, while adding to the current list raises none.
                if (_items == value)
                {
                    return;
                }

                _items = value;
                RaisePropertyChanged(ItemsPropertyName);
            }
        }

        #endregion

        #region Commands

        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand ConfirmCommand { get; private set; }

        #endregion

        public InspectorHistoryQuestionsViewModel(FromChopToBellatorDownloader fromChopToBellatorDownloader)
        {
            _fromChopToBellatorDownloader = fromChopToBellatorDownloader;
            // Assigned through the setter, so the list starts non-null, and the design-time
            // entries below are added to this instance.
            Items = new List<UpdateQuestionData>();
            // Sample data is added only in the designer, so at run time Items is empty at this
            // point.
            if (IsInDesignMode)
            {
                OrgName = "Балалайка труляля организация фигня";
                Items.Add(new UpdateQuestionData()
                {
                    EntityDescription = "Описание",
                    PropertyName = "Свойство какое-то",
                    PropertyChangedFrom = "было",
                    PropertyChangedTo = "стало"
                });
                Items.Add(new UpdateQuestionData()
                {
                    EntityDescription = "Описание2",
                    PropertyName = "Свойство какое-то2",
                    PropertyChangedFrom = "было",
                    PropertyChangedTo = "стало"
                });
            }
            CancelCommand = new RelayCommand(() =>
            {
                if (AskConfirmCancelQuestion())
                {
                    CanClose = true;
                    ((App)App.Current).WndManager.CloseCurrentActiveDialog();
                }
            });

            ConfirmCommand = new RelayCommand(() =>
            {
                if (((App)App.Current).WndManager.ShowQuestionMessage("Вы уверены?" + Environment.NewLine + "Отмеченные изменения будут записаны в базу"))
                {
                    CanClose = true;
                    // The full list is passed as is, so any choice of which entries are marked
                    // happens inside ApplyInspectorChanges.
                    _fromChopToBellatorDownloader.ApplyInspectorChanges(Items);
                    ((App)App.Current).WndManager.CloseCurrentActiveDialog();
                }
            });
        }

        /// <summary>
        /// Returns the user's answer, and true lets CancelCommand discard the unapplied changes and
        /// close the dialog.
        /// </summary>
        public bool AskConfirmCancelQuestion()
        {
            return ((App)App.Current).WndManager.ShowQuestionMessage("Вы уверены?" + Environment.NewLine + "Данные изменения не будут занесены в базу");
        }
    }
}

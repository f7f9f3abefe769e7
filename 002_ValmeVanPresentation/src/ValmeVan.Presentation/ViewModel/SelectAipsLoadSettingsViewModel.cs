/*
 * View model for a dialog that picks the XML file to load. SetData creates a fresh AipsOrujieData
 * and clears the state. Confirming copies the chosen file name into that object and sets
 * IsConfirmed, which the caller reads after the dialog closes.
 */
namespace ValmeVan.Presentation.ViewModel {
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using Microsoft.Win32;
    using System.Xml.Serialization;
    using ExportToExcelTools;
    using Domain.Repository;
    using Domain.Entities;
    using Domain.Models;
    using Domain.Models.Enums;
    using Domain.Models.DTO;
    using Presentation.Services;
    using Domain.Services;

    using System.Windows;
    using System.Windows.Controls;


    using System.Windows.Threading;

    public class SelectAipsLoadSettingsViewModel : ScalableViewModel {
        #region [ PROPERTIES ]
        /// <summary>
        /// Created by SetData; ConfirmCommand writes into it, so SetData must run before the dialog
        /// can be confirmed.
        /// </summary>
        public AipsOrujieData AipsOrujieData { get; set; }
        /// <summary>
        /// Set to true only by ConfirmCommand; cancelling leaves the false value set by SetData.
        /// </summary>
        public bool IsConfirmed { get; set; }

        public const string FileNameXmlAipsPropertyName = "FileNameXmlAips";
        private string _fileNameXmlAips = "";
        public string FileNameXmlAips {
            get {
                return _fileNameXmlAips;
            }

            set {
                if (_fileNameXmlAips == value) {
                    return;
                }

                var oldValue = _fileNameXmlAips;
                _fileNameXmlAips = value;
                RaisePropertyChanged(FileNameXmlAipsPropertyName);
            }
        }

        public RelayCommand CancelCommand { get; private set; }
        public RelayCommand ConfirmCommand { get; private set; }
        public RelayCommand FileNameCommand { get; private set; }

        #endregion
        #region [ CTOR ]
        public SelectAipsLoadSettingsViewModel() {

            this.CancelCommand = new RelayCommand(() => {
                App.Current.WndManager.CloseCurrentActiveDialog();
            });

            // Confirm is always enabled, so an empty file name can be passed on.
            this.ConfirmCommand = new RelayCommand(() => {
                IsConfirmed = true;
                AipsOrujieData.FileNameXmlAips = FileNameXmlAips;

                App.Current.WndManager.CloseCurrentActiveDialog();
            },
                () => {
                    return true;
                });

            // Only a true result from ShowDialog updates the name; a cancelled picker keeps the
            // previous value.
            this.FileNameCommand = new RelayCommand(() => {
                var fd = new OpenFileDialog();
                fd.Filter = "Файлы XML|*.xml";
                if (fd.ShowDialog() == true) {
                    FileNameXmlAips = fd.FileName;
                }
            });
        }
        #endregion

        /// <summary>
        /// Resets everything for a new use of the dialog, including a new data object, so results
        /// from an earlier run are not carried over.
        /// </summary>
        public void SetData() {
            AipsOrujieData = new AipsOrujieData();
            FileNameXmlAips = "";
            IsConfirmed = false;

            this.RefreshScaleFactor();
        }
    }
}

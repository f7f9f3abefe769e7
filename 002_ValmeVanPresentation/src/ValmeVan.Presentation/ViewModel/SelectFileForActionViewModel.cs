/*
 * View model for a dialog that picks an Excel file, a sheet name and a start row for processing.
 * SelectFileCommand opens a file picker and records whether a file was chosen.
 * StartProcessingCommand is enabled only after a file is chosen, asks for confirmation, then sets
 * IsConfirmed and closes. SetData is called before showing the dialog.
 */
namespace ValmeVan.Presentation.ViewModel {
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using System;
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

    public class SelectFileForActionViewModel : ScalableViewModel {
        #region [ PROPERTIES ]
        public bool IsConfirmed { get; set; }
        /// <summary>
        /// Plain flag without change notification; it gates StartProcessingCommand.
        /// </summary>
        public bool FileIsSelected { get; set; }

        public const string PathReportPropertyName = "PathReport";
        private string _pathReport = "";
        public string PathReport {
            get {
                return _pathReport;
            }

            set {
                if (_pathReport == value) {
                    return;
                }

                var oldValue = _pathReport;
                _pathReport = value;
                RaisePropertyChanged(PathReportPropertyName);
            }
        }

        public const string SheetNamePropertyName = "SheetName";
        /// <summary>
        /// Default sheet name; SetData does not reset it, so an edited value stays for later uses
        /// of this instance.
        /// </summary>
        private string _sheetName = "Лист1";
        public string SheetName {
            get {
                return _sheetName;
            }

            set {
                if (_sheetName == value) {
                    return;
                }

                var oldValue = _sheetName;
                _sheetName = value;
                RaisePropertyChanged(SheetNamePropertyName);
            }
        }

        public const string StartRowPropertyName = "StartRow";
        /// <summary>
        /// Default start row of 2; like SheetName, it is not reset by SetData.
        /// </summary>
        private int _startRow = 2;
        public int StartRow {
            get {
                return _startRow;
            }

            set {
                if (_startRow == value) {
                    return;
                }

                var oldValue = _startRow;
                _startRow = value;
                RaisePropertyChanged(StartRowPropertyName);
            }
        }
        public RelayCommand SelectFileCommand { get; private set; }
        public RelayCommand StartProcessingCommand { get; private set; }

        #endregion
        #region [ CTOR ]
        public SelectFileForActionViewModel() {

            // Cancelling the picker clears FileIsSelected but keeps PathReport, so the old path
            // stays visible while processing is disabled.
            this.SelectFileCommand = new RelayCommand(() => {
                var fd = new OpenFileDialog();
                fd.InitialDirectory = @"C:\";
                fd.Filter = "Файлы Excel|*.xls;*.xlsx";
                if (fd.ShowDialog() == true) {
                    PathReport = fd.FileName;
                    FileIsSelected = true;
                } else {
                    FileIsSelected = false;
                }
            });

            this.StartProcessingCommand = new RelayCommand(() => {
                // Declining the question leaves the dialog open with IsConfirmed unchanged.
                if (App.Current.WndManager.ShowQuestionMessage("Подтверждаете выполнение данной операции?")) {
                    IsConfirmed = true;
                    App.Current.WndManager.CloseCurrentActiveDialog();
                }
            },
                () => {
                    return FileIsSelected;
                });
        }
        #endregion

        /// <summary>
        /// PathReport is kept across uses, so a path from a previous run counts as selected and
        /// enables processing at once. A blank path disables it.
        /// </summary>
        public void SetData() {
            IsConfirmed = false;
            FileIsSelected = (!String.IsNullOrWhiteSpace(PathReport));

            this.RefreshScaleFactor();
        }
    }
}

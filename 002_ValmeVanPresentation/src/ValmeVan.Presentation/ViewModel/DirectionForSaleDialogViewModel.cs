/*
 * Backs a dialog that collects an mgo_doc with a linked mgo_dk record and an employee from the
 * current organization's active staff. FillDialog must be called before the dialog is shown. It
 * builds a fresh document stamped with the current time and user, resets DialogResult to false,
 * attaches a new mgo_dk to both the document and DkDocumentsPrikaz, and preselects the employee
 * stored on the organization whose key is keyOrg. ConfirmCommand is enabled only once the three
 * dates, vidana and an employee key are filled, and it sets DialogResult to true before closing.
 * CancelCommand closes without changing DialogResult.
 */
using System.Collections.Generic;

namespace ValmeVan.Presentation.ViewModel
{
    using System;
    using System.Linq;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using ValmeVan.Domain.Entities;
    using ValmeVan.Domain.Repository;
    using ValmeVan.Domain.Services;

    public class DirectionForSaleDialogViewModel : ScalableViewModel
    {
        #region Data
        private IEmployeesRepository _kliRepos;
        private IOrganizationsRepository _orgRepos;
        #endregion

        public const string DialogResultPropertyName = "DialogResult";

        /// <summary>
        /// The caller reads true here only when ConfirmCommand closed the dialog; FillDialog sets
        /// it back to false for each showing.
        /// </summary>
        private bool? _dialogResult = false;

        public bool? DialogResult
        {
            get
            {
                return _dialogResult;
            }

            set
            {
                if (_dialogResult == value)
                {
                    return;
                }

                var oldValue = _dialogResult;
                _dialogResult = value;
                RaisePropertyChanged(DialogResultPropertyName);
            }
        }

        public const string CurrentEntityPropertyName = "CurrentEntity";

        /// <summary>
        /// FillDialog replaces this with a new instance each time, so edits from an earlier showing
        /// do not carry into the next one.
        /// </summary>
        private mgo_doc _currentEntity = new mgo_doc();

        public mgo_doc CurrentEntity
        {
            get
            {
                return _currentEntity;
            }

            set
            {
                if (_currentEntity == value)
                {
                    return;
                }

                var oldValue = _currentEntity;
                _currentEntity = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(CurrentEntityPropertyName);
            }
        }

        public const string DkDocumentsPrikazPropertyName = "DkDocumentsPrikaz";

        /// <summary>
        /// After FillDialog this is the same object as CurrentEntity.DkDocumentsPrikaz, so an
        /// employee chosen through this property is what ConfirmCommand's UidKli check sees.
        /// </summary>
        private mgo_dk _dkDocumentsPrikaz = new mgo_dk();

        public mgo_dk DkDocumentsPrikaz
        {
            get
            {
                return _dkDocumentsPrikaz;
            }

            set
            {
                if (_dkDocumentsPrikaz == value)
                {
                    return;
                }

                var oldValue = _dkDocumentsPrikaz;
                _dkDocumentsPrikaz = value;
                RaisePropertyChanged(DkDocumentsPrikazPropertyName);
            }
        }

        /// <summary>
        /// Queried again on every read and never announced through PropertyChanged. It returns the
        /// employees with pr_status 1 in the current organization, ordered by f. Each becomes an
        /// mgo_slov whose rdesc holds UidKli as text and whose rdescf holds the GetFIO text, so a
        /// selector bound to rdesc can be mapped back to the Guid.
        /// </summary>
        public List<mgo_slov> SlovKli
        {
            get 
            {
                IOrderedQueryable<mgo_kli> persons = _kliRepos.Entities.Where(k => k.UidUl == App.CurrentApp.CurrentOrganization.UidUl && k.pr_status == 1).OrderBy(k => k.f);
                List<mgo_slov> dicts = new List<mgo_slov>();
                foreach (mgo_kli person in persons)
                {
                    dicts.Add(new mgo_slov { rdesc = person.UidKli.ToString(), rdescf = person.GetFIO() });
                }

                return dicts; 
            }            
        }
        
        #region Binding Commands

        public RelayCommand CancelCommand { get; private set; }

        public RelayCommand ConfirmCommand { get; private set; }

        #endregion

        #region Constructors
        public DirectionForSaleDialogViewModel(IEmployeesRepository kliRepos, IOrganizationsRepository orgRepos)
        {
            _kliRepos = kliRepos;
            _orgRepos = orgRepos;

            CancelCommand = new RelayCommand(
                () =>
                {
                    App.CurrentApp.WndManager.CloseCurrentActiveDialog();
                });

            ConfirmCommand = new RelayCommand(
                () =>
                {
                    DialogResult = true;
                    App.CurrentApp.WndManager.CloseCurrentActiveDialog();
                },
                () =>
                    {
                        // The employee key is read through CurrentEntity.DkDocumentsPrikaz, which
                        // FillDialog points at the same object as DkDocumentsPrikaz.
                        return !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString())
                            && !string.IsNullOrEmpty(CurrentEntity.dateot.ToString())
                            && !string.IsNullOrEmpty(CurrentEntity.datedo.ToString())
                            && !string.IsNullOrEmpty(CurrentEntity.vidana) 
                            && CurrentEntity.DkDocumentsPrikaz.UidKli != Guid.Empty;
                });
        }
        #endregion

        public void FillDialog(Guid keyOrg)
        {
            // CurrentEntity is replaced first, so the assignments that follow stamp the new
            // document rather than the one bound during an earlier showing.
            CurrentEntity = new mgo_doc();
            CurrentEntity.datedoc = DateTime.Now;
            CurrentEntity.inspector = ProgramContext.CurrentUser.login;
            CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
            CurrentEntity.doc_status = 1;
            CurrentEntity.pr_task = 1;

            DialogResult = false;

            DkDocumentsPrikaz = new mgo_dk();
            CurrentEntity.DkDocumentsPrikaz = DkDocumentsPrikaz;

            // If no organization has keyOrg, UidKli stays at its initial value and ConfirmCommand
            // stays disabled until an employee is picked.
            mgo_ul nachUl = _orgRepos.Entities.FirstOrDefault(o => o.UidUl == keyOrg);
            if (nachUl != null)
            {
                DkDocumentsPrikaz.UidKli = nachUl.NachUidKli;
            }

            // The zoom is read again on each opening, so a changed setting applies the next time
            // the dialog is filled.
            RefreshScaleFactor();
        }
    }
}

using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.ViewModel.Details;

namespace ValmeVan.Presentation.ViewModel.Editors
{
    /// <summary>
    /// Редактор платежного документа (mgo_plata_doc) документа
    /// </summary>
    public class EditDocPaymentViewModel : EditorBaseViewModel<mgo_plata_doc>
    {
        private DocPaymentViewModel _parentVm;

        public EditDocPaymentViewModel(IPlataDocsRepository repository) : base(repository)
        {
        }

        protected override bool CanExecuteSaveCommandMethod()
        {
            if (!base.CanExecuteSaveCommandMethod())
                return false;
            if (IsMultipleEdit)
                return ChangedProperties.Count > 0;
            return CurrentEntity.uidoc != null && CurrentEntity.date_pay != null;
        }

        protected override void SaveCommandMethod()
        {
            if (IsMultipleEdit)
            {
                UpdateMultipleEntities();
                return;
            }
            base.SaveCommandMethod();
        }

        public override void SetCurrentEntity(List<mgo_plata_doc> selectedKeys, object parentVm)
        {
            _parentVm = parentVm as DocPaymentViewModel;
            base.SetCurrentEntity(selectedKeys, parentVm);

            if (selectedKeys.Count == 0)
            {
                // платеж по документу, для которого открыт список платежей
                if (_parentVm != null && _parentVm.ParentObject != null)
                {
                    CurrentEntity.uidoc = _parentVm.ParentObject.uidoc;
                    CurrentEntity.tipdoc = _parentVm.ParentObject.tipdoc.GetValueOrDefault();
                    CurrentEntity.pr_task = _parentVm.ParentObject.pr_task;
                }
                CurrentEntity.inspector = ProgramContext.CurrentUser.login;
                CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
                CurrentEntity.PrStatus = 1;
                CurrentEntity.date_pay = DateTime.Today;
            }
            StartTrackPropertiesChanges();
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;

namespace ValmeVan.Presentation.ViewModel.Editors
{
    /// <summary>
    /// Редактор объекта, охраняемого другими организациями (mgo_ohrobj_other)
    /// </summary>
    public class EditSecuredObjectsOtherViewModel : EditorBaseViewModel<mgo_ohrobj_other>
    {
        /// <summary>
        /// Выбор типа объекта из справочника (по строке поиска)
        /// </summary>
        public RelayCommand<string> SelectSecuredObjTypeCommand { get; private set; }

        public EditSecuredObjectsOtherViewModel(ISecuredObjectsOtherRepository repository) : base(repository)
        {
            SelectSecuredObjTypeCommand = new RelayCommand<string>(s =>
            {
                var tipoh = ((App)Application.Current).WndManager.ShowSelectSecuredObjTypeDialog(s);
                if (tipoh != null)
                {
                    CurrentEntity.na_cd_tip_oh = tipoh.icode;
                }
            });
        }

        protected override bool CanExecuteSaveCommandMethod()
        {
            if (!base.CanExecuteSaveCommandMethod())
                return false;
            if (IsMultipleEdit)
                return ChangedProperties.Count > 0;
            return CurrentEntity.UidUvd != Guid.Empty
                && !string.IsNullOrEmpty(CurrentEntity.nameobj)
                && !string.IsNullOrEmpty(CurrentEntity.na_cd_tip_oh);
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

        public override void SetCurrentEntity(List<mgo_ohrobj_other> selectedKeys, object parentVm)
        {
            base.SetCurrentEntity(selectedKeys, parentVm);

            if (selectedKeys.Count == 0)
            {
                // новый объект - в текущем подразделении
                var uvd = ((App)Application.Current).CurrentUvd;
                if (uvd != null)
                    CurrentEntity.UidUvd = uvd.UidUvd;
                CurrentEntity.DateAdd = DateTime.Now;
                CurrentEntity.ProgType = (short)ProgramContext.ProgramType;
                CurrentEntity.inspector = ProgramContext.CurrentUser.login;
                CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
                CurrentEntity.pr_status = 1;
                CurrentEntity.dateot = DateTime.Today;
            }
            StartTrackPropertiesChanges();
        }
    }
}

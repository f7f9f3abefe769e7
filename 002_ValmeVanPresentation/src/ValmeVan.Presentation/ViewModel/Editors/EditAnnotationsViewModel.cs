/*
 * Edits annotation records of type mgo_prim, either one at a time or several at once.
 * SetCurrentEntity fills defaults for a new record and then starts change tracking. The save
 * checks read that tracking in multi-edit mode, and otherwise require note text and a date no
 * later than today.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Presentation.ViewModel.Details;

namespace ValmeVan.Presentation.ViewModel.Editors
{
    public class EditAnnotationsViewModel : EditorBaseViewModel<mgo_prim>
    {
        private AnnotationsViewModel _parentVm;

        public List<mgo_slov> SlovTipServ
        {
            // The list is rebuilt from MainDict on every read, so each get returns a fresh
            // filtered copy.
            get { return ((ICrudRepository<mgo_slov>)MainDict).Entities.Where(r => r.nomsl == 7047).ToList(); }
        }

        public EditAnnotationsViewModel(IAnnotationsRepository repository) : base(repository)
        {
        }

        protected override bool CanExecuteSaveCommandMethod()
        {
            if (!base.CanExecuteSaveCommandMethod())
                return false;
            if (IsMultipleEdit)
                return ChangedProperties.Count > 0;
            return !string.IsNullOrEmpty(CurrentEntity.prim);
        }

        protected override void SaveCommandMethod()
        {
            // The multi-record update returns early, so the future-date check below applies only
            // to single edits.
            if (IsMultipleEdit)
            {
                UpdateMultipleEntities();
                return;
            }

            if (CurrentEntity.dateprim > DateTime.Today)
            {
                ((App)Application.Current).WndManager.ShowWarningMessage("Дата не может быть больше текущей.");
                return;
            }
            base.SaveCommandMethod();
        }


        public override void SetCurrentEntity(List<mgo_prim> selectedKeys, object parentVm)
        {
            _parentVm = parentVm as AnnotationsViewModel;
            base.SetCurrentEntity(selectedKeys, parentVm);

            // The defaults apply only to a new empty record, and the parent link is set only while
            // an organization is selected.
            if (selectedKeys.Count == 0 && Mode == ModeEditorEnum.Add)
            {
                if(ViewModelLocator.OrganizationsStatic.SelectedEntity != null)
                {
                    CurrentEntity.ParentUid = _parentVm.ParentKey;
                    CurrentEntity.ParentType = AddrDocPrimParentTypesConverter.GetAddrDocPrimParentTypesByObj(_parentVm.ParentObject);
                }

                CurrentEntity.dateprim = DateTime.Today;
            }
            // This runs after the defaults are assigned, so those assignments happen before
            // tracking begins.
            StartTrackPropertiesChanges();
        }
    }
}

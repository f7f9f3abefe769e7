using System;
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.ViewModel.Details;

namespace ValmeVan.Presentation.ViewModel.Editors
{
    /// <summary>
    /// Редактор оружия (патронов, спецсредств) КХО (mgo_kxo_or)
    /// </summary>
    public class EditWeaponsViewModel : EditorBaseViewModel<mgo_kxo_or>
    {
        private WeaponsViewModel _parentVm;

        /// <summary>
        /// КХО, в которой находится оружие
        /// </summary>
        public mgo_kxo WeaponRoom { get; private set; }

        /// <summary>
        /// Выбор вида оружия из справочника (по строке поиска)
        /// </summary>
        public RelayCommand<string> SelectGunCommand { get; private set; }

        public EditWeaponsViewModel(IWeaponsRepository repository) : base(repository)
        {
            SelectGunCommand = new RelayCommand<string>(s =>
            {
                var gunType = ((App)Application.Current).WndManager.ShowSelectGunTypeDialog(WeaponRoom != null ? WeaponRoom.pr_kxo : 1, s);
                if (gunType != null)
                {
                    CurrentEntity.code_gun = gunType.code_gun;
                    CurrentEntity.orname = gunType.model_title;
                }
            });
        }

        protected override bool CanExecuteSaveCommandMethod()
        {
            if (!base.CanExecuteSaveCommandMethod())
                return false;
            if (IsMultipleEdit)
                return ChangedProperties.Count > 0;
            return CurrentEntity.UidKxo != Guid.Empty && CurrentEntity.code_gun != null && !string.IsNullOrEmpty(CurrentEntity.orname);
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

        public override void SetCurrentEntity(List<mgo_kxo_or> selectedKeys, object parentVm)
        {
            _parentVm = parentVm as WeaponsViewModel;
            base.SetCurrentEntity(selectedKeys, parentVm);

            WeaponRoom = _parentVm != null ? _parentVm.GetWeaponRoomByWeapon(selectedKeys.Count == 1 ? selectedKeys[0] : null) : null;

            if (selectedKeys.Count == 0)
            {
                // новое оружие - в выбранной КХО
                if (WeaponRoom != null)
                    CurrentEntity.UidKxo = WeaponRoom.UidKxo;
                CurrentEntity.DateAdd = DateTime.Now;
                CurrentEntity.ProgType = (short)ProgramContext.ProgramType;
                CurrentEntity.inspector = ProgramContext.CurrentUser.login;
                CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
                CurrentEntity.sostor = 0;
                CurrentEntity.dateot = DateTime.Today;
                CurrentEntity.pr_arenda = false;
            }
            StartTrackPropertiesChanges();
        }
    }
}

/*
 * Edits the records that link a secured object to a weapon code and its count, on behalf of a
 * SecuredObjectGunsViewModel that supplies the parent object. SetCurrentEntity must run first. It
 * loads the entity through the base editor, presets defaults for a new record, fills Guns with the
 * weapon codes available to the parent's organization, and then starts change tracking.
 * CanExecuteSaveCommandMethod and SaveCommandMethod then branch on whether one record or several
 * are being edited.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Other;
using ValmeVan.Domain.Repository;
using ValmeVan.Presentation.ViewModel.Details;
using System;
using ValmeVan.Domain.Services;

namespace ValmeVan.Presentation.ViewModel.Editors
{
    public class EditSecuredObjectGunsViewModel : EditorBaseViewModel<mgo_ohrobj_or>
    {
        #region Поля
        /// <summary>
        /// Set in SetCurrentEntity from its parentVm argument. Its ParentObject supplies the owner
        /// id for a new record and the organization used to filter weapons.
        /// </summary>
        private SecuredObjectGunsViewModel _parentVm;
        private IWeaponsRepository _weapRepos;
        private IGunCodesRepository _gcRepos;
        private ISecuredObjectsRepository _soRepos;
        #endregion

        #region Свойства
        /// <summary>
        /// The <see cref="IsCreationMode" /> property's name.
        /// </summary>
        public const string IsCreationModePropertyName = "IsCreationMode";

        private bool _isCreationMode = true;

        /// <summary>
        /// Sets and gets the IsCreationMode property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public bool IsCreationMode
        {
            get
            {
                return _isCreationMode;
            }

            set
            {
                if (_isCreationMode == value)
                {
                    return;
                }

                _isCreationMode = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(IsCreationModePropertyName);
            }
        }

        /// <summary>
        /// The <see cref="Guns" /> property's name.
        /// </summary>
        public const string GunsPropertyName = "Guns";

        /// <summary>
        /// Maps each weapon code to its model title. SetCurrentEntity builds a new dictionary on
        /// every call, so the setter sees a different instance and raises PropertyChanged.
        /// </summary>
        private Dictionary<int, string> _guns = new Dictionary<int, string>();

        /// <summary>
        /// Sets and gets the Guns property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public Dictionary<int, string> Guns
        {
            get
            {
                return _guns;
            }

            set
            {
                if (_guns == value)
                {
                    return;
                }

                _guns = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(GunsPropertyName);
            }
        }
        #endregion

        #region Конструкторы
        public EditSecuredObjectGunsViewModel(ISecuredObjectGunsRepository repository,
            ISecuredObjectsRepository soRepos,
            IWeaponsRepository weapRepos,
            IGunCodesRepository gcRepos)
            : base(repository)
        {
            _weapRepos = weapRepos;
            _gcRepos = gcRepos;
            _soRepos = soRepos;
        }
        #endregion

        #region Методы
        /// <summary>
        /// When several records are edited, saving needs at least one changed property. When one
        /// record is edited, it needs a weapon code other than 0 and a non-null count.
        /// </summary>
        protected override bool CanExecuteSaveCommandMethod()
        {
            if (!base.CanExecuteSaveCommandMethod())
                return false;

            if (IsMultipleEdit)
                return ChangedProperties.Count > 0;
            else
                return CurrentEntity.code_gun != 0 && CurrentEntity.cnt != null;

        }
        /// <summary>
        /// Expects parentVm to be a SecuredObjectGunsViewModel whose ParentObject is an mgo_ohrobj.
        /// An empty selectedKeys list switches the editor into creation mode.
        /// </summary>
        public override void SetCurrentEntity(List<mgo_ohrobj_or> selectedKeys, object parentVm)
        {
            _parentVm = parentVm as SecuredObjectGunsViewModel;
            mgo_ohrobj parentObj = (mgo_ohrobj)_parentVm.ParentObject;

            base.SetCurrentEntity(selectedKeys, parentVm);

            IsCreationMode = false;
            if (selectedKeys.Count == 0)
            {
                IsCreationMode = true;

                // Defaults apply only in ChildAdd mode with an organization selected. The owner id
                // is copied from the parent object, and the count and status both start at 1.
                if (Mode == ViewMode.ChildAdd &&
                    ViewModelLocator.OrganizationsStatic.SelectedEntity != null)
                {
                    CurrentEntity.UidOhrobj = parentObj.UidOhrobj;
                    CurrentEntity.cnt = 1;
                    CurrentEntity.PrStatus = 1;
                }
            }
            // Only weapons of the parent's organization (same UidUl) with sostor 0 and code_gun
            // above 2 are offered, so codes 1 and 2 never reach the list.
            List<mgo_kxo_or> allGuns =
                _weapRepos.Entities
                .Where(g => g.mgo_kxo.UidUl == parentObj.UidUl &&
                    g.sostor == 0 && g.code_gun > 2)
                .OrderBy(s => s.orname)
                .ToList();

            // Grouping by code_gun makes each code appear once, so the Add below cannot meet a
            // duplicate key. For example, weapons with codes 5, 5, 7 and null yield entries for 5
            // and 7 only.
            var grpGuns = from g in allGuns
                          group g by g.code_gun into gu
                          select gu;

            Dictionary<int, string> guns = new Dictionary<int, string>();
            foreach (var gun in grpGuns)
            {
                if (!gun.Key.HasValue)
                    continue;

                // Looks up each code's model title in the gun code repository. A code with no
                // entry keeps its place with an empty name rather than being dropped.
                var gunCode = _gcRepos.Entities.Select(c => new { c.code_gun, c.model_title })
                                   .FirstOrDefault(c => c.code_gun == gun.Key);
                string gunName = gunCode != null ? gunCode.model_title : "";
                
                guns.Add(gun.Key.GetValueOrDefault(), gunName);
            }


            Guns = guns;
            // Called last, so the defaults and Guns assigned above are already set when change
            // tracking begins.
            StartTrackPropertiesChanges();
        }
        protected override void SaveCommandMethod()
        {
            if (IsMultipleEdit)
            {
                UpdateMultipleEntities();
            }
            else
            {
                // A single record is added or updated directly. Every exception from this block is
                // logged and then shown with the same message, which says the chosen weapon type
                // is already on this object.
                try
                {
                    Repository.AddOrUpdateEntity(CurrentEntity);

                    base.SaveCommandMethod();
                    
                }
                catch (Exception ex)
                {
                    Logger.WriteLog(ex.ToString(), "");
                    ErrorsText = "Выбранный вид оружия уже есть на данном объекте!";
                }
            }


        }
        #endregion
    }
}

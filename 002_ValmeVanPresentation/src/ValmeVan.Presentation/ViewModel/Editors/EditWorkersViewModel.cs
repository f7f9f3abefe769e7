/*
 * Edits mgo_workers records, adding permission and login rules to EditorBaseViewModel.
 * SetCurrentEntity lets the base load or create the entity and hooks a handler that keeps
 * can_read, can_write_delete and can_full consistent. It then sets defaults for a new record
 * opened from WorkersViewModel and remembers the starting login and whether the users are editing
 * their own record. Change tracking starts after these steps. When several records are saved
 * together, records of admins are dropped first. A save of one record checks that a changed login
 * is unique, updates ProgramContext.CurrentUser for users editing themselves, and after the base
 * save writes the login list through ConfigHelper.
 */
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.ViewModel.Details;
using System.ComponentModel;

namespace ValmeVan.Presentation.ViewModel.Editors
{
	public class EditWorkersViewModel : EditorBaseViewModel<mgo_workers>
	{
		private IUvdRepository _uvdRepos;
		private IWorkersRepository _repository;

        /// <summary>
        /// Login as loaded; SaveCommandMethod queries for duplicates only when the current login
        /// differs from it.
        /// </summary>
        private string _initLogin = "";
        /// <summary>
        /// True when the loaded record's login equals the signed-in user's login; captured once, so
        /// later login edits do not change it.
        /// </summary>
        private bool _editForHimself;
        
        /// <summary>
		/// Получает видимость текущего пользователя, что он админ и не редактирует одну из записей администраторов
		/// </summary>
		public bool AdminCanEditLogin
		{
			get
			{
				// True only for an admin user editing a record that is not itself an admin.
				return ProgramContext.CurrentUser.IsAdmin && !CurrentEntity.IsAdmin;
			}
		}

		/// <summary>
		/// Список типов должности
		/// </summary>
		public List<mgo_slov> SlovTipDolg
		{
			get
			{
				if (ProgramContext.ProgramType == Domain.Models.Enums.ProgramTypes.Fss)
					return MainDict.Entities.OrderBy(t => t.rdesc).Where(r => r.nomsl == 7002).ToList();
				else
					return MainDict.Entities.OrderBy(t => t.rdesc).Where(r => r.nomsl == 7002).ToList();
			}
		}

		/// <summary>
		/// Список ЛРР
		/// </summary>
		public List<mgo_slov> SlovUvd
		{
			get
			{
				// Built on first read and cached for the life of this view model; rdesc holds
				// UidUvd as text and rdescf holds name_ao.
				if (_slovUvd == null)
				{
                    var rows = _uvdRepos.Entities.OrderBy(w => w.name_ao);
                    var list = new List<mgo_slov>();
                    foreach (var row in rows)
                    {
                        list.Add(new mgo_slov
                        {
                            rdesc = row.UidUvd.ToString(),
                            rdescf = row.name_ao,
                        });
                    }
					_slovUvd = list;
				}
				return _slovUvd;
			}
		}
		private List<mgo_slov> _slovUvd;

		public EditWorkersViewModel(IWorkersRepository repository, IUvdRepository uvdRepos) : base(repository)
		{
			_repository = repository;
			_uvdRepos = uvdRepos;
		}

		/// <summary>
		/// Keeps the flags ordered can_full, then can_write_delete, then can_read. Example:
		/// clearing can_read clears the other two, setting can_full sets both others, setting
		/// can_write_delete sets can_read, and clearing it clears can_full.
		/// </summary>
		private void CurrentEntity_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "can_read" && !CurrentEntity.can_read)
			{
			    CurrentEntity.can_write_delete = false;
			    CurrentEntity.can_full = false;
			}
			if (e.PropertyName == "can_write_delete")
			{
			    if (CurrentEntity.can_write_delete)
			        CurrentEntity.can_read = true;
			    else
			        CurrentEntity.can_full = false;
			}
			if (e.PropertyName == "can_full" && CurrentEntity.can_full)
			{
			    CurrentEntity.can_write_delete = true;
			    CurrentEntity.can_read = true;
			}
		}

		protected override bool CanExecuteSaveCommandMethod()
		{
            if (base.CanExecuteSaveCommandMethod())
			{
				// Only admins, or users whose login matches the record's login, may save; a record
				// needs f, i, a login other than "admin" in any letter case, and a tip value.
				if (ProgramContext.CurrentUser.IsAdmin || ProgramContext.CurrentUser.login == CurrentEntity.login)
				{
					if (IsMultipleEdit)
						return ChangedProperties.Count > 0;
					if (!string.IsNullOrEmpty(CurrentEntity.f)
						&& !string.IsNullOrEmpty(CurrentEntity.i)
						&& !string.IsNullOrEmpty(CurrentEntity.login)
						&& CurrentEntity.login.ToLower() != "admin"
                        && CurrentEntity.tip != null)
						return true;
				}
			}
			return false;
		}

		public override void SetCurrentEntity(List<mgo_workers> selectedKeys, object parentVm)
		{
			base.SetCurrentEntity(selectedKeys, parentVm);

			// Subscribes to the instance the base just assigned, so the permission rules apply to
			// that entity.
			CurrentEntity.PropertyChanged += CurrentEntity_PropertyChanged;

			// Defaults apply only to a brand-new record (no selection, Mode 0) opened from
			// WorkersViewModel; copies keep the prototype's values.
			if (parentVm is WorkersViewModel && selectedKeys.Count == 0 && Mode == 0)
			{

				if (ProgramContext.ProgramType == Domain.Models.Enums.ProgramTypes.Fss)
				{
                    CurrentEntity.tip = 17;
				}
				else
				{
                    CurrentEntity.tip = 5;
				}
				CurrentEntity.arc = false;
				CurrentEntity.can_read = true;
				CurrentEntity.can_write_delete = true;
				CurrentEntity.can_full = false;
				CurrentEntity.NoShowNewsVersion = false;
			}

			_editForHimself = CurrentEntity.login == ProgramContext.CurrentUser.login;

			_initLogin = CurrentEntity.login;

			// Started after the defaults, so they are not recorded as user changes.
			StartTrackPropertiesChanges();
		}

		protected override void SaveCommandMethod()
		{
			if (IsMultipleEdit)
			{						
				// Each selected key is reloaded to read IsAdmin, and matches are removed from
				// SelectedEntitiesKeys, the list UpdateMultipleEntities iterates, so a bulk edit
				// skips admin records; ToList collects them before any removal.
				var selectedAdmins = SelectedEntitiesKeys.Where(key => _repository.GetEntityByEntity(key).IsAdmin).ToList();
                foreach (var selectedAdmin in selectedAdmins)
					SelectedEntitiesKeys.Remove(selectedAdmin);
				UpdateMultipleEntities();
			}
			else
			{
				// проверка уникальности логина
				if (_initLogin != CurrentEntity.login)
				{
					// A null UidUvd is passed as Guid.Empty; on a duplicate, a warning is shown
					// and nothing is saved, leaving the dialog open.
					if (_repository.SameLoginAndKeyExists(CurrentEntity.UidUvd ?? System.Guid.Empty, CurrentEntity.login))
					{
						WndManager.ShowWarningMessage("Такой логин уже есть.");
						return;
					}
				}
                if (_editForHimself)
                {
                    // CurrentUser is replaced by this entity before the base save runs.
                    ProgramContext.CurrentUser = CurrentEntity;
                }

				base.SaveCommandMethod();
                // The base save catches its own exceptions, so the login list is rewritten whether
                // or not the save succeeded.
                ConfigHelper.SaveListLoginXml(InjectionKernelHelper.Get<WorkersFacade>().ListUsersForLogin());
			}
		}
	}
}

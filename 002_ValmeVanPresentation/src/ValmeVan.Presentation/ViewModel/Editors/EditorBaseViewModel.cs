/*
 * Generic base for editor dialogs over an ICrudRepository<T>. A caller sets Mode and optionally
 * PrototypeObjKeyForCopy, then passes the selected records to SetCurrentEntity. No selection gives
 * a new or copied entity, one selected record is loaded, and several give a blank entity in
 * multi-record edit mode. Derived editors call StartTrackPropertiesChanges after applying their
 * defaults, and UpdateMultipleEntities copies the tracked properties by reflection onto each
 * selected record. SaveCommand asks CanExecuteSaveCommandMethod whether saving is allowed; a
 * successful save sets Result and closes the window by sending a "CloseWindowBoundToMe" message.
 */
using AutoMapper;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ValmeVan.Presentation.Infrastructure;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using System.Collections.Generic;
using System.ComponentModel;
using System;
using System.Collections.ObjectModel;
using ValmeVan.Presentation.ViewModel.Details;
using ValmeVan.Domain.Models;
using System.Reflection;

namespace ValmeVan.Presentation.ViewModel.Editors
{
	public class EditorBaseViewModel<T> : ScalableViewModel
	where T: class, INotifyPropertyChanged, new ()
	{
		private ICrudRepository<T> _repository;

		public const string TitlePropertyName = "Title";

		private string _title = "";

		public string Title
		{
			get
			{
				return _title;
			}

			set
			{
				if (_title == value)
				{
					return;
				}

				_title = value;
				RaisePropertyChanged(TitlePropertyName);
			}
		}

		public const string IsMultipleEditPropertyName = "IsMultipleEdit";

		private bool _isMultipleEdit;

		public bool IsMultipleEdit
		{
			get
			{
				return _isMultipleEdit;
			}

			set
			{
				if (_isMultipleEdit == value)
				{
					return;
				}

				_isMultipleEdit = value;
				RaisePropertyChanged(IsMultipleEditPropertyName);
			}
		}

		public const string CurrentEntityPropertyName = "CurrentEntity";

		private T _currentEntity = new T();

		public T CurrentEntity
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

				_currentEntity = value;
				RaisePropertyChanged(CurrentEntityPropertyName);
			}
		}

		public const string ResultPropertyName = "Result";

		private bool _result;

		public bool Result
		{
			get
			{
				return _result;
			}

			set
			{
				if (_result == value)
				{
					return;
				}

				_result = value;
				RaisePropertyChanged(ResultPropertyName);
			}
		}

		public const string ErrorsTextPropertyName = "ErrorsText";

		private string _errorText = "";

		public string ErrorsText
		{
			get
			{
				return _errorText;
			}

			set
			{
				if (_errorText == value)
				{
					return;
				}

				_errorText = value;
				RaisePropertyChanged(ErrorsTextPropertyName);
			}
		}

		public List<T> SelectedEntitiesKeys { get; private set; }

		// Запись для копирования
		public T PrototypeObjKeyForCopy {get;set;}

		/// Отслеживаемые изменения свойств
		public List<string> ChangedProperties { get; private set; }

		/// Новая запись - true, иначе false
		public bool IsNew { get; private set; }

		/// <summary>
		/// Работник БД.
		/// </summary>
		public ICrudRepository<T> Repository
		{
			get
			{
				return _repository;
			}
		}

		public RelayCommand SaveCommand { get; protected set; }
		public RelayCommand CancelCommand { get; protected set; }
		public RelayCommand GoToOrganizationCommand { get; private set; }

		public object ParentVm { get; set; }

		/// <summary>
		/// Менеджер Окон
		/// </summary>
		public WindowsManager WndManager
		{
			get
			{
				// Resolved from the running WPF application on every read.
				return (WindowsManager)((App)System.Windows.Application.Current).WndManager;
			}
		}
		[Ninject.Inject]
		public IMainDictionary MainDict { get; set; }


		// Режим работы 
		// 0 - Новая запись
		// 1 - Копия записи
		public int Mode
		{
			get;
			set;
		}

		public EditorBaseViewModel(ICrudRepository<T> repository)
		{
			_repository = repository;
			SelectedEntitiesKeys = new List<T>();
			ChangedProperties = new List<string>();
			// Cancel only sends the close message, and Result stays false as set by
			// SetCurrentEntity.
			CancelCommand = new RelayCommand(() => Messenger.Default.Send(new NotificationMessage(this, "CloseWindowBoundToMe")));
			SaveCommand = new RelayCommand(SaveCommandMethod, CanExecuteSaveCommandMethod);
			GoToOrganizationCommand = new RelayCommand(() =>
																{
																	// Both the action and its enablement look up the
																	// link key; Guid.Empty disables the command. The
																	// organizations tab is switched and preselected
																	// before the dialog closes.
																	var organKey = EntityKeyHelper.GetOrganizationLinkKey(CurrentEntity);
																	if (organKey == System.Guid.Empty)
																		return;
																	ViewModelLocator.TabsStatic.AllDatabaseModeOn = false;
																	ViewModelLocator.TabsStatic.SetOrganizationsTab();
																	ViewModelLocator.OrganizationsStatic.PreselectedKeyOrg = organKey;
																	ViewModelLocator.OrganizationsStatic.SetAllSelector();
																	ViewModelLocator.OrganizationsStatic.SelectFirstOrganization();
																	WndManager.CloseCurrentActiveDialog();
																}, () => EntityKeyHelper.GetOrganizationLinkKey(CurrentEntity) != System.Guid.Empty);
		}

		/// <summary>
		/// Отслеживает изменения свойств, для последующего обновления в базе данных.
		/// </summary>
		protected void StartTrackPropertiesChanges()
		{
			ChangedProperties = new List<string>();
			// Each PropertyChanged adds one entry, so a field edited twice is listed twice, and
			// UpdateMultipleEntities simply copies its value again.
			CurrentEntity.PropertyChanged += (sender, e) => ChangedProperties.Add(e.PropertyName);
		}

		/// <summary>
		/// Сохраняет запись в базу.
		/// </summary>
		protected virtual void SaveCommandMethod()
		{
			try
			{
				ErrorsText = "";
				// Any exception is logged and turned into ErrorsText with whatever Logger.WriteLog
				// returns appended; the window stays open and Result stays false.
				_repository.AddOrUpdateEntity(CurrentEntity);
				Result = true;
				CloseCurrentWindow();
			}
			catch (Exception e)
			{
				ErrorsText = "Произошла ошибка при сохранении. Подробности в файле:" + Logger.WriteLog(e.ToString(), "");
			}

		}

		public void CloseCurrentWindow()
		{
			Messenger.Default.Send(new NotificationMessage(this, "CloseWindowBoundToMe"));
		}

		/// <summary>
		/// Проверяет можно ли сохранять данные.
		/// </summary>
		/// <returns></returns>
		protected virtual bool CanExecuteSaveCommandMethod()
		{
			// When the parent is a DetailsBaseViewModel<T> with AdminCanEdit, admins may also
			// save, given a license or NoLicenseNeeded; otherwise admins never can, and a license
			// is required. Both paths require can_write_delete. Example: admin user without
			// AdminCanEdit gives false.
			var parentViewModel = ParentVm as DetailsBaseViewModel<T>;
			if (parentViewModel != null && parentViewModel.AdminCanEdit)
			{
				return (parentViewModel.NoLicenseNeeded || ProgramContext.HaveLicense) &&
				       ProgramContext.CurrentUser.can_write_delete;
			}
			return !ProgramContext.CurrentUser.IsAdmin && ProgramContext.HaveLicense &&
			       ProgramContext.CurrentUser.can_write_delete;
		}

		public virtual void SetCurrentEntity(List<T> selectedKeys, object parentVm)
		{
			ErrorsText = "";
			ParentVm = parentVm;
			Result = false;
			SelectedEntitiesKeys = selectedKeys;
			if (selectedKeys.Count == 0)
			{
				CurrentEntity = new T();
				// If CopyEntity returns null, the blank new T stays.
				if (Mode == 1 && PrototypeObjKeyForCopy != null)
				{
					var copyObj = _repository.CopyEntity(PrototypeObjKeyForCopy);
					if (copyObj != null)
						CurrentEntity = copyObj;
				}
			}
			else if (selectedKeys.Count == 1)
			{
				CurrentEntity = _repository.GetEntityByEntity(selectedKeys.First());
			}
			else
			{
				// Editing several records starts blank, so only fields the user changes are
				// applied to each record.
				CurrentEntity = new T();
			}
			// These flags are set after CurrentEntity and before SetParentTitle, which reads
			// IsMultipleEdit.
			IsMultipleEdit = selectedKeys.Count > 1;
			IsNew = selectedKeys.Count == 0;
			SetParentTitle();
			RefreshScaleFactor();
		}

		private void SetParentTitle()
		{
			var finder = new InheritanceFinder();
			var parentTitle = finder.GetParentName(CurrentEntity);

			Title = parentTitle + (IsMultipleEdit ? "Редактирование нескольких записей" : "");
		}

		/// <summary>
        /// Переводит выделенный список записей в статус Используется
        /// </summary>
        public string ChangeStatusToUsing(ObservableCollection<T> items)
        {
            string result = "";
            // CheckNeededDataForStatus returns an empty string when every item qualifies; each
            // item then gets Status 1 with no end date and the current login. The repository must
            // implement ICanChangeStatus<T>, otherwise the cast throws. On failure nothing
            // changes, and the prefixed reasons are shown and returned, so callers get an empty
            // string on success.
            result = InjectionKernelHelper.Get<StatusFacade>().CheckNeededDataForStatus(items);
            if (string.IsNullOrEmpty(result))
            {
                foreach (var item in items)
                {
                    ((ICanChangeStatus<T>)_repository).ChangeStatus(item, new StatusData { Status = 1, StatusDateDo = null, LoginStatus = ProgramContext.CurrentUser.login });
                }
            }
            else
            {
                result = "Невозможно перевести в статус Используется, потому что:" 
					+ Environment.NewLine + result;
                var wndManager = ((WindowsManager)((App)System.Windows.Application.Current).WndManager);
                wndManager.ShowWarningMessage(result);
            }
            return result;
        }

		/// <summary>
		/// Обновляет выделенные записи в базе на основании изменённых параметров в форме редактирования.
		/// </summary>
		protected void UpdateMultipleEntities()
		{
			try
			{
				ErrorsText = "";
				// Each record is reloaded and every tracked property is copied from CurrentEntity
				// by reflection. Example: if only region changed, each record gets
				// CurrentEntity.region and keeps its other fields. An exception midway leaves the
				// records already saved as they are and sets ErrorsText.
				foreach (var entityKey in SelectedEntitiesKeys)
				{
					var entityToSave = Repository.GetEntityByEntity(entityKey);
					foreach (var properyName in ChangedProperties)
					{
						object propertyValue = CurrentEntity.GetType().GetProperty(properyName).GetValue(CurrentEntity, null);
						entityToSave.GetType().GetProperty(properyName).SetValue(entityToSave, propertyValue, null);
					}
					Repository.AddOrUpdateEntity(entityToSave);
				}
				Result = true;
				Messenger.Default.Send(new NotificationMessage(this, "CloseWindowBoundToMe"));
			}
			catch (Exception e)
			{
				ErrorsText = "Произошла ошибка при сохранении. Подробности в файле:" + Logger.WriteLog(e.ToString(), "");
			}
		}
	}
}

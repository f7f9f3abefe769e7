/*
 * Holds the settings for an upload dialog: a start date and a per-file count, UlByFile, which
 * defaults to 100000. SetData must be called before each showing, because it creates the
 * AipsOrujieData target and resets the fields. Confirm copies DateFrom and UlByFile into that
 * object, sets IsConfirmed and closes. Cancel closes without touching it, so IsConfirmed stays
 * false.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Models;
using System;
using System.Windows;

namespace ValmeVan.Presentation.ViewModel
{
	public class SelectAipsOrujieUploadSettingsViewModel : ScalableViewModel
	{
		private int _ulByFile = 100000;

		public AipsOrujieData AipsOrujieData { get; set; }

		public bool IsConfirmed { get; set; }

		public const string DateFromPropertyName = "DateFrom";

		private DateTime? _dateFrom;

		public DateTime? DateFrom
		{
			get
			{
				return _dateFrom;
			}
			set
			{
				DateTime? dateFrom = _dateFrom;
				DateTime? dateTime = value;
				// A change is raised only when the values differ: two nulls count as equal, and
				// null against a date counts as a change.
				if (!(dateFrom.HasValue == dateTime.HasValue && (!dateFrom.HasValue || dateFrom.GetValueOrDefault() == dateTime.GetValueOrDefault())))
				{
					_dateFrom = value;
					RaisePropertyChanged("DateFrom");
				}
			}
		}

		public const string UlByFilePropertyName = "UlByFile";

		public int UlByFile
		{
			get
			{
				return _ulByFile;
			}
			set
			{
				if (_ulByFile != value)
				{
					_ulByFile = value;
					RaisePropertyChanged("UlByFile");
				}
			}
		}

		public RelayCommand CancelCommand { get; private set; }

		public RelayCommand ConfirmCommand { get; private set; }

		public SelectAipsOrujieUploadSettingsViewModel()
		{
			CancelCommand = new RelayCommand(delegate
			{
				((App)Application.Current).WndManager.CloseCurrentActiveDialog();
			});
			ConfirmCommand = new RelayCommand(delegate
			{
				IsConfirmed = true;
				// This line needs AipsOrujieData to be set, and only SetData assigns it.
				AipsOrujieData.DateFrom = DateFrom;
				AipsOrujieData.UlByFile = UlByFile;
				((App)Application.Current).WndManager.CloseCurrentActiveDialog();
			}, () => true);
		}

		public void SetData()
		{
			AipsOrujieData = new AipsOrujieData();
			DateFrom = null;
			UlByFile = 100000;
			IsConfirmed = false;
			RefreshScaleFactor();
		}
	}
}

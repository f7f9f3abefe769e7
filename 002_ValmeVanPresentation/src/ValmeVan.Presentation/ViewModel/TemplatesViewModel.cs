/*
 * Lets the user view, open, copy, delete and restore document template files, listed from the
 * templates repository. Refresh builds one row per template file, naming all the documents that
 * use it. The row commands act on files directly: opening goes through the shell, and copying,
 * deleting and restoring move files between the general, personal and reference template folders.
 * Any command that changes files asks for confirmation through WndManager and then calls Refresh.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Presentation.ViewModel
{
	public class TemplatesViewModel : ScalableViewModel
	{
		public RelayCommand ShowMyTemplatesLocal { get; private set; }

		public RelayCommand ShowMyTemplatesServer { get; private set; }

		public RelayCommand ShowGlobalTemplates { get; private set; }

		public RelayCommand<TemplatesData> ShowTemplate { get; private set; }

		public RelayCommand<TemplatesData> CopyToMyTemplate { get; private set; }

		public RelayCommand<TemplatesData> DeleteTemplate { get; private set; }

		public RelayCommand<TemplatesData> RestoreTemplate { get; private set; }

		#region Data

		public const string DataPropertyName = "Data";
		private ObservableCollection<TemplatesData> _data = new ObservableCollection<TemplatesData>();

		public ObservableCollection<TemplatesData> Data
		{
			get
			{
				return _data;
			}
			set
			{
				if (_data == value)
				{
					return;
				}
				_data = value;
				RaisePropertyChanged(DataPropertyName);
			}
		}

		#endregion Data

        public TemplatesViewModel()
		{
			#region Command

			ShowGlobalTemplates = new RelayCommand(() =>
			{
                // Process.Start on a folder path opens it in the shell's file browser.
                Process.Start(PathHelper.GetTemplatesPath());
			});

            ShowMyTemplatesLocal = new RelayCommand(() =>
            {
                Process.Start(PathHelper.GetMyTemplatesPathLocal(true));
            });

			ShowMyTemplatesServer = new RelayCommand(() =>
			{
				Process.Start(PathHelper.GetMyTemplatesPath(true));
			});

            ShowTemplate = new RelayCommand<TemplatesData>(data =>
            {
                if (data.TemplatePath != null)
                {
                    if (File.Exists(data.TemplatePath))
                    {
                        Process.Start(data.TemplatePath);
                    }
                }
            });

            CopyToMyTemplate = new RelayCommand<TemplatesData>(data =>
            {
                if (data.TemplatePath != null && File.Exists(data.TemplatePath))
                {
                    // Only the file name comes from the row; the copy is taken from the general
                    // templates folder, not from the row's own path.
                    var templateName = Path.GetFileName(data.TemplatePath);
                    if (templateName != null)
                    {                            
                        var dir = PathHelper.GetMyTemplatesPath(true);
                        var target = Path.Combine(dir, templateName);
                        var source = PathHelper.GetTemplatesPath();
                        var src = Path.Combine(source, templateName);
                        var isOk = true;
                        // Overwriting an earlier copy needs the user's consent, and declining
                        // leaves both files untouched.
                        if (File.Exists(target))
                        {
                            isOk = ((App)Application.Current).WndManager.ShowQuestionMessage("Такой шаблон уже был скопирован. Хотите его перезаписать?");
                        }
                        if (isOk)
                        {
                            File.Copy(src, target, true);
                            Refresh();
                        }
                    }
                }
            });
	        DeleteTemplate = new RelayCommand<TemplatesData>(data =>
            {
	            if (data.TemplatePath != null && File.Exists(data.TemplatePath))
                {
					var isOk = ((App)Application.Current).WndManager.ShowQuestionMessage("Вы уверены, что хотите удалить этот шаблон?");
					if (isOk)
					{
						// Deletes the file behind the row itself, whichever folder it lies in.
						File.Delete(data.TemplatePath);
						Refresh();
					}
                }
            });

            RestoreTemplate = new RelayCommand<TemplatesData>(data =>
            {
                if (data.TemplatePath != null)
                {
                    var fileName = Path.GetFileName(data.TemplatePath);
                    // The reference copy is looked up by file name in the reference folder; when
                    // it is missing, no question is asked and nothing changes.
                    var generalPath = PathHelper.GetEtalonTemplatesPath();
                    string src = Path.Combine(generalPath, fileName);
                    if (File.Exists(src))
                    {
                        var isOk = ((App)Application.Current).WndManager.ShowQuestionMessage("Вы уверены, что хотите восстановить этот шаблон?");
                        if (isOk)
                        {
                            if (fileName != null)
                            {
                                var templatesDir = PathHelper.GetTemplatesPath();
                                var dst = Path.Combine(templatesDir, fileName);
                                // Overwrites the general template with the reference copy.
                                File.Copy(src, dst, true);
                                // Setting IsReadOnly on a FileInfo changes the file's attribute,
                                // so the restored file is made writable even if the reference copy
                                // was read-only.
                                var fi = new FileInfo(dst) {IsReadOnly = false};
                            }
                            
                            Refresh();
                        }
                    }
                }
            });

			#endregion Command
		}

        public void Refresh()
        {
            RefreshScaleFactor();

            Data = new ObservableCollection<TemplatesData>();

            // Records are ordered by document name before grouping, so the names inside each
            // file's group stay in that order.
            var stubs =
                    (from d in
                         InjectionKernelHelper.Get<IShablonsRepository>().Entities.OrderBy(s => s.namedoc)
                     group d by d.namefile into temp
                     select temp).ToList();

            Data = new ObservableCollection<TemplatesData>((from d in stubs
													select new TemplatesData
															   {
																   // Documents that share one file collapse into one
																   // row. For example, "Act" and "Order" both using
																   // a.dot give the Name "Act, Order"; the rows are
																   // then ordered by this joined name.
																   Name = string.Join(", ", from t in d select t.namedoc),
																   TemplatePath = PathHelper.GetTemplatePath(d.Key),
																   IsMyTemplate = PathHelper.IsMyTemplate(PathHelper.GetTemplatePath(d.Key)),
															   }).OrderBy(d => d.Name).ToList());
        }

	}

	public class TemplatesData
	{
		public string Name { get; set; }

		public string TemplatePath { get; set; }

	    private bool _isMytemplate;
        public bool IsMyTemplate
        {
            get
            {
                return _isMytemplate;
            }
            set
            {
                _isMytemplate = value;
            }
	    }

        /// <summary>
        /// Constant true for every row.
        /// </summary>
        public bool IsGeneralTemplateEnabled { get { return true; } }

        public bool IsGeneralTemplateRestoreEnabled
        {
            get
            {
                // Restoring is disabled while the program runs from a network drive, and this is
                // checked on every read.
                return !PathHelper.IsRunningFromNetworkDrive();
            }
        }
    }
}

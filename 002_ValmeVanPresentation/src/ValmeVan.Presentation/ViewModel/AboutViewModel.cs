/*
 * Backs a dialog that shows the program version, license details and two license commands. The
 * program type in ProgramContext chooses every branch. The Chop type uses the application's
 * current organization and the repositories. Other types use the current Uvd and LicenseService.
 * The constructor fills only the version texts. SetData must run before the license key, term and
 * access fields show anything. CreateRequestFile checks the required fields, writes a .lcp request
 * file and opens its folder. ApplyLicKey stores a .lk9 key, reloads the data and shuts the
 * application down.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Presentation.Infrastructure;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.Services;
using System.Linq;
using System.IO;
using System.Diagnostics;

using ValmeVan.Domain.Models.Enums;
using System.Collections.Generic;

namespace ValmeVan.Presentation.ViewModel
{
    public class AboutViewModel : ScalableViewModel
    {
        private SettingsService _settingsService;
        private readonly LicenseActivationService _licenseActivationService;

        /// <summary>
        /// SetData uses this to re-read the current organization's stored row, including its
        /// license key.
        /// </summary>
        private IOrganizationsRepository _orgsRepos;
        /// <summary>
        /// Only the Chop branch of CreateRequestFile uses this, to find the Uvd linked to the
        /// selected organization.
        /// </summary>
        private IUvdRepository _uvdRepos;

        /// <summary>
        /// This is computed from App on every read and raises no change notification. A binding
        /// therefore sees a new organization only when it re-reads the property.
        /// </summary>
        public Visibility VisibleForCurrentOrganization
        {
            get
            {
                return null == ((App) Application.Current).CurrentOrganization
                           ? Visibility.Collapsed
                           : Visibility.Visible;
            }
        }

        public Visibility VisibleForChop
        {
            get
            {
                return IsChopProgram?Visibility.Visible:Visibility.Collapsed;
            }
        }

        /// <summary>
        /// This reads ProgramContext live on every call, so the value follows the current program
        /// type and is not cached.
        /// </summary>
        public bool IsChopProgram
        {
			get
			{
                return ProgramContext.ProgramType == ProgramTypes.Chop;
			}
        }

        /// <summary>
        /// This is one half of ApplyLicKey's can-execute test; only administrators may apply a key.
        /// </summary>
        public bool CurrentUserIsAdmin
		{
			get
			{
				return ProgramContext.CurrentUser.IsAdmin;
			}
        }

        #region Props

        public const string HelpTextPropertyName = "HelpText";

        private string _helpText = "";

        /// <summary>
        /// The constructor fills this once from VersionInfoService, and nothing here changes it
        /// afterwards.
        /// </summary>
        public string HelpText
        {
            get
            {
                return _helpText;
            }
            set
            {
                if (_helpText == value)
                    return;
                var oldValue = _helpText;
                _helpText = value;
                RaisePropertyChanged(HelpTextPropertyName);
            }
        }

        public const string VersionPropertyName = "Version";

        private string _myProperty = "1.0.0.0";

        public string Version
        {
            get
            {
                return _myProperty;
            }
            set
            {
                if (_myProperty == value)
                    return;
                var oldValue = _myProperty;
                _myProperty = value;
                RaisePropertyChanged(VersionPropertyName);
            }
        }


        public const string ExchangeProtocolVersionPropertyName = "ExchangeProtocolVersion";

        private string _exchangeProtocolVersion = "";

        public string ExchangeProtocolVersion
        {
            get
            {
                return _exchangeProtocolVersion;
            }
            set
            {
                if (_exchangeProtocolVersion == value)
                    return;
                var oldValue = _exchangeProtocolVersion;
                _exchangeProtocolVersion = value;
                RaisePropertyChanged(ExchangeProtocolVersionPropertyName);
            }
        }


        /// <summary>
        /// When no organization is selected, this returns the "Не выбрана" placeholder instead of
        /// null. Otherwise it returns the organization's NameKratOrFull.
        /// </summary>
        public string Organization
        {
            get
            {
                string val = "Не выбрана";
                if(((App)Application.Current).CurrentOrganization != null)
                val = ((App) Application.Current).CurrentOrganization.NameKratOrFull;
                return val;
            }
        }

        public const string TermOfUsePropertyName = "TermOfUse";

        private string _termOfUse = "";

        /// <summary>
        /// SetData sets this to either "" or "Активировано до " followed by the date text.
        /// </summary>
        public string TermOfUse
        {
            get
            {
                return _termOfUse;
            }
            set
            {
                if (_termOfUse == value)
                    return;
                var oldValue = _termOfUse;
                _termOfUse = value;
                RaisePropertyChanged(TermOfUsePropertyName);
            }
        }

        private string _chopNumber = "";

        /// <summary>
        /// Only the Chop branch of SetData sets this, and only when the organization row is found.
        /// Otherwise it keeps its earlier value.
        /// </summary>
        public string ChopNumber
        {
            get
            {
                return _chopNumber;
            }
            set
            {
                if (_chopNumber == value)
                    return;
                var oldValue = _chopNumber;
                _chopNumber = value;
                RaisePropertyChanged("ChopNumber");
            }
        }
        private string _accessCode = "";

        /// <summary>
        /// This is set together with ChopNumber from the same KeyAlg.GetAccessCode result.
        /// </summary>
        public string AccessCode
        {
            get
            {
                return _accessCode;
            }
            set
            {
                if (_accessCode == value)
                    return;
                var oldValue = _accessCode;
                _accessCode = value;
                RaisePropertyChanged("AccessCode");
            }
        }

        public const string LicenseKeyPropertyName = "LicenseKey";

        private string _licenseKey = "";

        /// <summary>
        /// SetData loads this from storage, and ApplyLicKey sets it to the whole text of the chosen
        /// file.
        /// </summary>
        public string LicenseKey
        {
            get
            {
                return _licenseKey;
            }
            set
            {
                if (_licenseKey == value)
                    return;
                var oldValue = _licenseKey;
                _licenseKey = value;
                RaisePropertyChanged(LicenseKeyPropertyName);
            }
        }

        #endregion

        #region MyRegion

        /// <summary>
        /// This has no can-execute predicate, so it is always enabled. Each check inside it reports
        /// a problem and returns before any file is written.
        /// </summary>
        public RelayCommand CreateRequestFile
        {
            get;
            private set;
        }
        public RelayCommand ApplyLicKey
        {
            get;
            private set;
        }

        #endregion


        #region Ctor

        public AboutViewModel(IOrganizationsRepository orgsRepos, SettingsService settingsService, IUvdRepository uvdRepos, LicenseActivationService licenseActivationService)
        {
            _uvdRepos = uvdRepos;
            _orgsRepos = orgsRepos;
            _settingsService = settingsService;
            _licenseActivationService = licenseActivationService;

            Version = AssemblyHelper.GetProgramVersion();
            ExchangeProtocolVersion = ProgramContext.ExchangeProtocolVersion.ToString();
            HelpText = VersionInfoService.GetVersionsInfoForAbout();
            
            // Each click creates a new GUID and a fingerprint derived from it. Both go into the
            // request text, so no two request files share them.
            CreateRequestFile = new RelayCommand(()=>
            {
                var serverGuid = Guid.NewGuid();
                var serverFingerprint = LicenseService.GetServerFingerprint(serverGuid);
				if(ProgramContext.ProgramType == ProgramTypes.Chop)
				{
					var org = ((App) Application.Current).CurrentOrganization;
					
					if (null != org)
					{
						// The Uvd is looked up by the organization's UidUvd and then checked field
						// by field.
						var uvd = _uvdRepos.Entities.FirstOrDefault(u => u.UidUvd == org.UidUvd);

						// The checks run in a fixed order. The first one that fails shows its
						// warning and returns, so the user sees one message per click.
						if (string.IsNullOrWhiteSpace(uvd.OlrrCode))
						{
							((App) Application.Current).WndManager.ShowWarningMessage("Необходимо заполнить поле 'ОЛРР' в подразделениях ЛРР");
							return;
						}

						if (string.IsNullOrWhiteSpace(uvd.region))
						{
							((App) Application.Current).WndManager.ShowWarningMessage("Необходимо заполнить поле 'Регион' в подразделениях ЛРР");
							return;
						}
						
						// An organization that is not synced is blocked only when its Uvd region
						// equals "77".
						if (!org.IsSynced && uvd.region=="77")
						{
							((App) Application.Current).WndManager.ShowWarningMessage("Чтобы сформировать файл запроса, возьмите выгрузку Вашей организации из ОЛРР.");
							return;
						}

						if (string.IsNullOrWhiteSpace(org.namefull))
						{
							((App) Application.Current).WndManager.ShowWarningMessage("Необходимо заполнить поле 'Полное наименование'");
							return;
						}
						if (string.IsNullOrWhiteSpace(org.namekrat))
						{
							((App) Application.Current).WndManager.ShowWarningMessage("Необходимо заполнить поле 'Краткое наименование'");
							return;
						}
                        if (string.IsNullOrWhiteSpace(org.ogrn))
                        {
                            ((App)Application.Current).WndManager.ShowWarningMessage("Необходимо заполнить поле 'ОГРН'");
                            return;
                        }

						var directory = PathHelper.GetUploadsUserDirectory();

						
						// The name is "Запрос лицензии от ", then today's date as dd.MM.yyyy,
						// UidUl and namekrat, joined by hyphens and ending in .lcp. Only this name
						// is passed through ClearStringForFileName, not the directory path.
						var fileName = Path.Combine(directory, PathHelper.ClearStringForFileName("Запрос лицензии от " + DateTime.Now.ToString("dd.MM.yyyy") + "-" + org.UidUl + "-" + org.namekrat + ".lcp"));
						
						// The facade is resolved from the injection kernel at the moment of the
						// click rather than injected into the constructor.
						var fileText = InjectionKernelHelper.Get<OrganizationsFacade>().GetLicenseFileText(org, serverFingerprint, serverGuid);

						// WriteAllText replaces any file of the same name. A second request for
						// the same organization on the same day therefore overwrites the first.
						File.WriteAllText(fileName, fileText);
						Process.Start(directory);
						((App)Application.Current).WndManager.CloseCurrentActiveDialog();
					}
					else
					{
						((App) Application.Current).WndManager.ShowWarningMessage("Чтобы сформировать файл запроса, выберите сначала свою организацию");
					}
				}
				else
				{
					// For non-Chop programs the Uvd comes straight from App.CurrentUvd, with no
					// repository lookup.
					var uvd = ((App) Application.Current).CurrentUvd;

					if (null != uvd)
					{
						if (string.IsNullOrWhiteSpace(uvd.name_bellator))
						{
							((App) Application.Current).WndManager.ShowWarningMessage(
								"Необходимо заполнить поле 'Полное наименование' в подразделениях ЛРР");
							return;
						}
						if (string.IsNullOrWhiteSpace(uvd.name_uvd))
						{
							((App) Application.Current).WndManager.ShowWarningMessage(
								"Необходимо заполнить поле 'Краткое наименование' в подразделениях ЛРР");
							return;
						}
						if (string.IsNullOrWhiteSpace(uvd.OlrrCode))
						{
							((App) Application.Current).WndManager.ShowWarningMessage("Необходимо заполнить поле 'ОЛРР' в подразделениях ЛРР");
							return;
						}

						if (string.IsNullOrWhiteSpace(uvd.region))
						{
							((App) Application.Current).WndManager.ShowWarningMessage("Необходимо заполнить поле 'Регион' в подразделениях ЛРР");
							return;
						}
                        // On a regional database, both names are set to "База Региона" on the
                        // object returned by CurrentUvd. This happens before the file name and the
                        // request text are built, so both use that name.
                        if (DatabaseHelper.IsRegionalDb)
                        {
                            uvd.name_bellator = "База Региона";
                            uvd.name_uvd = "База Региона";
                        }

						var directory = PathHelper.GetUploadsUserDirectory();

						var fileName = Path.Combine(directory, PathHelper.ClearStringForFileName("Запрос лицензии от " + DateTime.Now.ToString("dd.MM.yyyy") + "-" + uvd.UidUvd + "-" + uvd.name_uvd + ".lcp"));
						
                        // Any exception from building the text, writing the file or opening the
                        // folder is traced. The user then sees the license-server message, and the
                        // dialog stays open.
                        try
                        {
                            var fileText = InjectionKernelHelper.Get<UvdFacade>().GetUvdLicenseFileText(uvd, serverFingerprint, serverGuid);

                            File.WriteAllText(fileName, fileText);
                            Process.Start(directory);
                            ((App)Application.Current).WndManager.CloseCurrentActiveDialog();
                        }
                        catch (Exception e)
                        {
                            Trace.WriteLine(e);
                            ((App)Application.Current).WndManager.ShowErrorMessage(
                                "Не доступен сервер лицензий. Порт 11889 на сервере должен быть открыт."
                                );
                        }
					}
					else
					{
						((App) Application.Current).WndManager.ShowWarningMessage("Чтобы сформировать файл запроса, необходимо заполнить поле ОЛРР в подразделениях ЛРР");
					}
			
				}
			});

            ApplyLicKey = new RelayCommand(() =>
            {
                // The dialog offers only .lk9 files.
                var fileOpenDialog = new OpenFileDialog
                {
                    Filter = "Файл лицензии (*.lk9;)|*.lk9"
                };

                // ShowDialog returns a nullable bool, so both a cancel (false) and null end the
                // command here.
                if (!fileOpenDialog.ShowDialog().GetValueOrDefault())
                {
                    return;
                }

                // The whole file content becomes the key, with no trimming or checking in this
                // class.
                LicenseKey = File.ReadAllText(fileOpenDialog.FileName);

                // Chop keys are applied for the current organization's UidUl. The can-execute test
                // requires that organization to exist.
                if (IsChopProgram)
                {
                    var org = ((App) Application.Current).CurrentOrganization;
                    _licenseActivationService.ApplyNewChopLicenseKey(org.UidUl, LicenseKey);    
                }
                else
                {
                    // For other program types the key is saved by LicenseService, using the
                    // regional-database flag.
                    LicenseService.SaveLicenseFile(LicenseKey, DatabaseHelper.IsRegionalDb);
                }

                // SetData reloads the shown key and term from storage right after the key is
                // stored.
                SetData();

                ((App)Application.Current).WndManager.ShowWarningMessage("Чтобы изменения вступили в силу, следует перезапустить программу");
                    
                // The steps run in order: warn the user, stop the server, mark App as shutting
                // down, then shut the application down.
                LicenseService.ShutdownServerOnUpdateLicense();
                ((App)Application.Current).IsAppInShuttingDownProcess = true;
                    
                Application.Current.Shutdown();
            }, () => (!IsChopProgram || ((App)Application.Current).CurrentOrganization != null) && CurrentUserIsAdmin);
        }

        #endregion


        /// <summary>
        /// SetData fills the license fields for the current program type. It can be called again
        /// after a key is applied. It ends by refreshing the scale factor.
        /// </summary>
        public void SetData()
        {
            string termOfUse = "";

            

            if (ProgramContext.ProgramType == ProgramTypes.Chop)
            {
                var org = ((App) Application.Current).CurrentOrganization;
				
                if(org != null)
                {
                    // The row is re-read by UidUl rather than taken from the App object, so the
                    // stored lickey is the one used.
                    var orgDb = _orgsRepos.Entities.FirstOrDefault(o => o.UidUl == org.UidUl);
				
                    if(orgDb != null)
                    {
                        LicenseKey = orgDb.lickey;
                        // KeyAlg derives both the term and the access code from the key together
                        // with the organization's UidUl, namekrat and ogrn.
                        termOfUse = KeyAlg.GetTermOfUse(orgDb.lickey, orgDb.UidUl, orgDb.namekrat, orgDb.ogrn);
                        var acessCode = KeyAlg.GetAccessCode(orgDb.lickey, orgDb.UidUl, orgDb.namekrat, orgDb.ogrn);
                        ChopNumber = acessCode.ChopNum;
                        AccessCode = acessCode.Code;
                    }
                }
            }
            else
            {
                // The non-Chop branch reads the key and term from license services and never
                // touches the repositories.
                LicenseKey = LicenseService.GetBellatorLicenseKey(DatabaseHelper.IsRegionalDb);
                // If the nullable term has no value, the default value is formatted instead, so
                // this branch does not leave termOfUse empty.
                termOfUse = LicenseChecker.GetBellatorTermOfUse().GetValueOrDefault().ToString("dd.MM.yyyy");
            }

            // An empty term, such as a Chop program with no organization or no stored row, clears
            // TermOfUse instead of showing the prefix alone.
            TermOfUse = string.IsNullOrEmpty(termOfUse) 
                ? "" 
                : "Активировано до " + termOfUse;

            RefreshScaleFactor();
        }
    }
}

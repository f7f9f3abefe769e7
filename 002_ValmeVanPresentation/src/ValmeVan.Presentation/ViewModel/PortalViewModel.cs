/*
 * Exposes version, exchange protocol and license details for binding, with no commands. The
 * constructor sets the version texts once. SetData fills the license key, term and, for the Chop
 * program type, the chop number and access code. The program type in ProgramContext chooses
 * between organization data from the repository and license data from LicenseService.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Presentation.Infrastructure;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.Services;
using System.Linq;
using ValmeVan.Domain.Models.Enums;

namespace ValmeVan.Presentation.ViewModel
{
    public class PortalViewModel : ScalableViewModel
    {
        /// <summary>
        /// SetData uses this to re-read the current organization's stored row by UidUl.
        /// </summary>
        private IOrganizationsRepository _orgsRepos;

        /// <summary>
        /// Visibility follows IsChopProgram and is computed on each read.
        /// </summary>
        public Visibility VisibleForChop
        {
            get
            {
                return IsChopProgram ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// This reads ProgramContext on every call, so it is never cached.
        /// </summary>
        public bool IsChopProgram
        {
			get
			{
                return ProgramContext.ProgramType == ProgramTypes.Chop;
			}
        }
        /// <summary>
        /// This reads the admin flag from ProgramContext.CurrentUser on each access.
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
        /// The constructor sets this once from VersionInfoService.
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
        /// With no selected organization, this returns the "Не выбрана" placeholder. It raises no
        /// change notification.
        /// </summary>
        public string Organization
        {
            get
            {
                string val = "Не выбрана";
                if (((App) Application.Current).CurrentOrganization != null)
                    val = ((App) Application.Current).CurrentOrganization.NameKratOrFull;
                return val;
            }
        }

        public const string TermOfUsePropertyName = "TermOfUse";

        private string _termOfUse = "";

        /// <summary>
        /// SetData sets this to "" or to "Активировано до " plus the date text.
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
        /// Only the Chop branch of SetData sets this, and only when the organization row exists.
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
        /// This holds the stored key: the organization's lickey or the license key returned by
        /// LicenseService.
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


        #region Ctor

        /// <summary>
        /// The license fields stay empty until SetData is called.
        /// </summary>
        public PortalViewModel(IOrganizationsRepository orgsRepos)
        {
            _orgsRepos = orgsRepos;

            Version = AssemblyHelper.GetProgramVersion();
            
            // The protocol version shown here comes from BinaryExchange.ChopExchangeVersion,
            // whatever the program type.
            var buf = BinaryExchange.ChopExchangeVersion;
            ExchangeProtocolVersion = buf.ToString();

            HelpText = VersionInfoService.GetVersionsInfoForAbout();
            
           
        }

        #endregion

        /// <summary>
        /// The fields are filled per program type. Nothing is changed on the Chop path when no
        /// organization is selected or its row is missing.
        /// </summary>
        public void SetData()
        {
            string termOfUse = "";

            if (ProgramContext.ProgramType == ProgramTypes.Chop)
            {
                var org = ((App) Application.Current).CurrentOrganization;
				
                if(org != null)
                {
                    // The stored row is looked up by UidUl, so its saved lickey is used rather
                    // than the App object's values.
                    var orgDb = _orgsRepos.Entities.FirstOrDefault(o => o.UidUl == org.UidUl);
				
                    if(orgDb != null)
                    {
                        LicenseKey = orgDb.lickey;
                        // KeyAlg derives the term and the access code from the key together with
                        // UidUl, namekrat and ogrn.
                        termOfUse = KeyAlg.GetTermOfUse(orgDb.lickey, orgDb.UidUl, orgDb.namekrat, orgDb.ogrn);
                        var acessCode = KeyAlg.GetAccessCode(orgDb.lickey, orgDb.UidUl, orgDb.namekrat, orgDb.ogrn);
                        ChopNumber = acessCode.ChopNum;
                        AccessCode = acessCode.Code;
                    }
                }
            }
            else
            {
                LicenseKey = LicenseService.GetBellatorLicenseKey(DatabaseHelper.IsRegionalDb);
                // If the nullable term is empty, its default value is formatted, so termOfUse is
                // not left empty on this branch.
                termOfUse = LicenseChecker.GetBellatorTermOfUse().GetValueOrDefault()
                    .ToString("dd.MM.yyyy");
            }

            // An empty term yields "" rather than the prefix with nothing after it.
            TermOfUse = string.IsNullOrEmpty(termOfUse) 
                ? "" 
                : "Активировано до " + termOfUse;

            // The scale factor is refreshed after every data load.
            RefreshScaleFactor();
        }
    }
}

/*
 * Holds the exchange format constants and the injected repositories, and hands the upload and
 * download of LRRs to dedicated services resolved through InjectionKernelHelper when each call is
 * made. The rest are small helpers: one turns values into SQL literal text, one saves bytes under
 * the user's uploads folder, and two rewrite or test organization key prefixes.
 */
using System;
using System.Collections.Generic;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Entities;
using System.IO;
using System.Xml.Linq;
using AutoMapper;
using ValmeVan.Domain.Services.DbUpdates;
using Ionic.Zip;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Services.BinaryExchangeServices.Uploads.BellatorOrPoliceDeptToGuvd;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services.BinaryExchangeServices.Downloads.BellatorToGuvd;
using Ninject;

namespace ValmeVan.Domain.Services
{	
    public class BinaryExchange : IBinaryExchange
	{		
		#region Fields and Properties

		/// <summary>
		/// Computed once, when the type is initialized, as 7 plus the number of database updates
		/// known to DbUpdatesService. Adding an update therefore changes this version number.
		/// </summary>
		public static readonly int ChopExchangeVersion = 7 + DbUpdatesService.GetUpdatesCount();
		/// <summary>
		/// Verbatim string: a literal backslash followed by letters, not an escape sequence.
		/// </summary>
		public const string FieldTerminator = @"\terminator";
		/// <summary>
		/// Also verbatim, so the text starts with a backslash and the letter n, not a newline
		/// character.
		/// </summary>
		public const string LineTerminator = @"\nerminator";

        //Password for the exchange archives
        internal const string ExchangeArchivesPassword = @"<exchange-archive-password>";

		#endregion

		#region Repositories

		/// <summary>DumpsRepos
		/// Dumps repository.
		/// </summary>
		[Inject]
		public IDumpsRepository DumpsRepos { get; set; }
		/// <summary>
		/// Organizations repository.
		/// </summary>
		[Inject]
		public IOrganizationsRepository OrgsRepos { get; set; }
		/// <summary>
		/// Uvd repository.
		/// </summary>
		[Inject]
		public IUvdRepository UvdRepos { get; set; }
		/// <summary>
		/// Addresses repository.
		/// </summary>
		[Inject]
		public IAddressesRepository AddrRepos { get; set; }
		/// <summary>
		/// Employees repository.
		/// </summary>
		[Inject]
		public IEmployeesRepository EmplRepos { get; set; }
		/// <summary>
		/// WeaponRooms repository. 
		/// </summary>
		[Inject]
		public IWeaponRoomsRepository WeapRoomsRepos { get; set; }
		/// <summary>
		/// Founders repository.
		/// </summary>
		[Inject]
		public IFoundersRepository FoundersRepos { get; set; }
		/// <summary>
		/// Services repository. 
		/// </summary>
		[Inject]
		public IServicesRepository ServicesRepos { get; set; }
		/// <summary>
		/// SecuredObjects repository.
		/// </summary>
		[Inject]
		public ISecuredObjectsRepository SecuredObjectsRepos { get; set; }
		/// <summary>
		/// Weapons repository.
		/// </summary>
		[Inject]
		public IWeaponsRepository WeaponsRepos { get; set; }
		/// <summary>
		/// Documents repository.
		/// </summary>
		[Inject]
		public IDocumentsRepository DocsRepos { get; set; }
		/// <summary>
		/// Dd repository.
		/// </summary>
		[Inject]
		public IDdDocumentsRepository DdRepos { get; set; }
		/// <summary>
		/// Dg repository.
		/// </summary>
		[Inject]
		public IDgDocumentsRepository DgRepos { get; set; }
		/// <summary>
		/// Dh repository.
		/// </summary>
		[Inject]
		public IDhDocumentsRepository DhRepos { get; set; }
		/// <summary>
		/// Dk repository.
		/// </summary>
		[Inject]
		public IDkDocumentsRepository DkRepos { get; set; }
		/// <summary>
		/// Workers repository.
		/// </summary>
		[Inject]
		public IWorkersRepository WorkersRepos { get; set; }
        /// <summary>
        /// Po documents repository.
        /// </summary>
        [Inject]
		public IPoDocumentsRepository PoDocumentsRepos { get; set; }
        /// <summary>
        /// Рекв
        /// </summary>
        [Inject]
		public IDocRekvRepository DocRekvRepos { get; set; }
        /// <summary>
        /// СОО стволы
        /// </summary>
        [Inject]
		public ISecuredObjectGunsRepository SecuredObjectGunsRepos { get; set; }
		/// <summary>
		/// PlataDocs repository.
		/// </summary>
		[Inject]
		public IPlataDocsRepository PlataDocsRepos { get; set; }
		/// <summary>
		/// AnnotationsRepo repository.
		/// </summary>
		[Inject]
		public IAnnotationsRepository AnnotationsRepos { get; set; }
		/// <summary>
		/// GunNormsRepo repository.
		/// </summary>
		[Inject]
		public IGunNormsRepository GunNormsRepos { get; set; }
		#endregion

		#region Uploading LRRs
		/// <summary>
		/// Passes every argument unchanged to UploadBellatorOrPoliceDeptToGuvd.Upload and returns
		/// its list as is; this method adds no logic of its own.
		/// </summary>
		public List<string> UploadBellatorToGuvd(List<Guid> lrrs, Action<string> logAction, DateTime? termOfUse, bool fromPoliceDept)
		{
			return InjectionKernelHelper.Get<UploadBellatorOrPoliceDeptToGuvd>().Upload(lrrs, logAction, termOfUse, fromPoliceDept);
		} 
		#endregion
		
		#region Downloading LRRs
		/// <summary>
		/// Passes the arguments unchanged to DownloadBellatorToGuvd.Download and returns its
		/// success flag.
		/// </summary>
		public bool DownloadBellatorToGuvd(string filePath, Action<string> logAction, ProgramTypes programType)
		{
			return InjectionKernelHelper.Get<DownloadBellatorToGuvd>().Download(filePath, logAction, programType);
		}
		#endregion  

  #region Data Import/Export
        /// <summary>
        /// Strings are escaped but not wrapped in quotes, so the caller must add them. Backslashes
        /// are doubled before quotes are escaped, so the backslash added before a quote is not
        /// doubled again: O'B\x becomes O\'B\\x. A boxed DateTime matches the DateTime? test and is
        /// written as yyyy-MM-dd HH:mm:ss. Other values use their own ToString.
        /// </summary>
        private string ToSqlValue(object val)
        {
            string result = "";
            if (val == null)
                result = "NULL";
            else if (val is String)
                result = val.ToString().Replace(@"\", @"\\").Replace(@"'", @"\'");
            else if (val is DateTime?)
                result = ((DateTime?)val).Value.ToString(@"yyyy-MM-dd HH:mm:ss");
            else
                result = val.ToString();
            return result;
        }

        /// <summary>
        /// Writes to the uploads folder of the current user, replacing any file that already has
        /// that name.
        /// </summary>
        private void SaveBytesToFile(byte[] data, string fileName)
        {
            System.IO.File.WriteAllBytes(Path.Combine(PathHelper.GetUploadsUserDirectory(), fileName), data);
        }

        /// <summary>
        /// Only the length of oldKeyOrg is checked: that many leading characters are dropped
        /// whatever they contain, and newKeyOrg is put in their place. Example: "abc12" with old
        /// "abc" and new "xy" gives "xy12". A key shorter than oldKeyOrg yields an empty string,
        /// and a null key yields null.
        /// </summary>
        public static string ReplaceKeyOrgPart(string keyOrgPart, string oldKeyOrg, string newKeyOrg)
        {
            string result = "";
            if (keyOrgPart != null)
            {
                if (keyOrgPart.Length >= oldKeyOrg.Length)
                    result = newKeyOrg + keyOrgPart.Remove(0, oldKeyOrg.Length);
            }
            else
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Returns true when key equals keyOrg exactly, or starts with keyOrg followed by v, h, r,
        /// u or '/'. With keyOrg "12", "12v5" and "12/3" match, but "125" does not.
        /// </summary>
        public bool StartsWithClosedOrgKeys(string key, string keyOrg)
        {
            string prefV = keyOrg;
            string prefVa = keyOrg + "v";
            string prefCh = keyOrg + "h";
            string prefCl = keyOrg + "r";
            string prefEm = keyOrg + "u";
            string prefSlash = keyOrg + "/";
            return key == prefV || key.StartsWith(prefVa) || key.StartsWith(prefCh) || key.StartsWith(prefCl) || key.StartsWith(prefEm) || key.StartsWith(prefSlash);
        }
        #endregion
    }
}

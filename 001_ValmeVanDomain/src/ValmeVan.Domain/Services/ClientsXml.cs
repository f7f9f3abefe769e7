/*
 * Maps an XML document with root element Clients onto objects for XmlSerializer: ClientsXml holds
 * the array filled from each Client element, and Client carries every field as a plain string. The
 * helper methods turn selected string fields into typed values: Photo into bytes from Base64,
 * Birthday from dd.mm.yyyy into a nullable DateTime, and ResultType into an int. Callers read the
 * deserialized strings directly or use these helpers. No state is shared between instances.
 */
using System;
using System.Xml.Serialization;

namespace ValmeVan.Domain.Services
{
    [Serializable]
    [XmlRootAttribute("Clients")]
    public class ClientsXml
    {
        /// <summary>
        /// Every repeated Client element under the root becomes one entry of this array. If the XML
        /// has no such elements, the field may stay null rather than become an empty array, so
        /// callers should check before iterating.
        /// </summary>
        [XmlElement("Client", typeof(Client))]
        public Client[] Clients;
    }

    /// <summary>
    /// The public read/write string properties map to child elements by XmlSerializer's defaults.
    /// Elements missing from the XML leave their property null, except the two backed by "" fields.
    /// </summary>
    public class Client
    {
        /// <summary>
        /// Starts as "" so ProgramPart is non-null even when the XML has no such element.
        /// </summary>
        private string _programPart = "";

        public string ComisName { get; set; }

        public string ProgramPart
        {
            get { return _programPart; }
            // A null assignment is turned into "", so the getter never returns null.
            set { if (value == null) _programPart = ""; else _programPart = value; }
        }

        public string ClientId { get; set; }

        public string Rank { get; set; }

        public string RankClient { get; set; }

        public string RankResult { get; set; }

        private string _category = "";
        
        public string Category
        {
            get { return _category; }
            // Category follows the same rule as ProgramPart: null becomes "", so readers can
            // compare it without a null check.
            set { if (value == null) _category = ""; else _category = value; }
        }

        public string TestNumber { get; set; }

        public string TheoryPassed { get; set; }

        public string SpecSr { get; set; }

        public string SlujOrujPassed { get; set; }

        public string GrajdOrujPassed { get; set; }

        public string TotalResult { get; set; }

        public string ResultType { get; set; }

        public string IsNew2012Result { get; set; }

        public string FName { get; set; }

        public string SName { get; set; }

        public string MName { get; set; }

        public string PaspNaspunkt { get; set; }

        public string Street { get; set; }

        public string Bld { get; set; }

        public string Korp { get; set; }

        public string Stroen { get; set; }

        public string Flat { get; set; }

        public string Birthday { get; set; }

        public string PaspSer { get; set; }

        public string PaspNum { get; set; }

        public string PaspDate { get; set; }

        public string PaspVidan { get; set; }

        public string PaspVidan2 { get; set; }

        public string PaspGrajd { get; set; }

        public string PaspSubekt { get; set; }

        public string PaspMunicip { get; set; }

        public string OrgName { get; set; }

        public string MestoRojd { get; set; }

        public string KodOvd { get; set; }

        public string Sex { get; set; }

        public string Inn { get; set; }

        public string NouCode { get; set; }

        public string RegionCode { get; set; }

        public string UniqueId { get; set; }

        public string NouId { get; set; }

        public string PlaceId { get; set; }

        public string LastNameK { get; set; }

        public string FirstNameK { get; set; }

        public string MiddleNameK { get; set; }

        public string TestDate { get; set; }

        public string PodgDocName { get; set; }

        public string PodgDocSer { get; set; }

        public string PodgDocNom { get; set; }

        public string PodgDataVid { get; set; }

        public string PodgDocVidan { get; set; }

        public string PodgMestoVidachi { get; set; }

        public string PodgUchZaved { get; set; }

        public string PodgMesto { get; set; }

        public string PodgDataNach { get; set; }

        public string PodgDataKon { get; set; }

        public string PodgNomerZachetki { get; set; }

        public string SvSeria { get; set; }

        public string SvNum { get; set; }

        public string SvSeriaCW { get; set; }

        public string SvNumCW { get; set; }

        public string MedSer { get; set; }

        public string MedNomer { get; set; }

        public string MedVidan { get; set; }

        public string MedDate { get; set; }

        public string MedProtivopokaz { get; set; }

        public string RojdSubekt { get; set; }

        public string RojdMunicip { get; set; }

        public string RojdNasPunkt { get; set; }

        public string RabotaLicNumber { get; set; }

        public string RabotaDataVid { get; set; }

        public string RabotaDataOlonch { get; set; }

        public string Prim { get; set; }

        public string EkzDate { get; set; }

        public string SvSeria_pp { get; set; }

        public string SvNum_pp { get; set; }

        public string IsPeriodicCheck { get; set; }

        public string IsClientPeriodicCheck { get; set; }

        public string VidPp { get; set; }

        public string VidCw { get; set; }

        public string ClientVidPp { get; set; }

        public string ClientVidCw { get; set; }

        /// <summary>
        /// Holds the image as Base64 text; GetPhotoBytes and PhotoBytes decode it.
        /// </summary>
        public string Photo { get; set; }

        public string ProtSer { get; set; }

        public string ProtNumber { get; set; }

        public string ProtDate { get; set; }

        /// <summary>
        /// Excluded from serialization so the image is not written twice. It has no backing field,
        /// so each read decodes Photo again and returns a new array.
        /// </summary>
        [XmlIgnore]
        public byte[] PhotoBytes
        {
            get
            {
                return GetPhotoBytes();
            }
        }

        public byte[] GetPhotoBytes()
        {
            byte[] bytes = null;
            // A null or empty Photo gives null, not an empty array. Text that is not valid Base64
            // makes Convert.FromBase64String throw FormatException.
            if (!String.IsNullOrEmpty(Photo))
            {
                bytes = Convert.FromBase64String(Photo);
            }
            return bytes;
        }

        public DateTime? GetBirthday()
        {
            DateTime? birthday = null;

            // Only a 10-character value is parsed, and the separator characters are not checked.
            // Any other length, or null, returns null.
            if (Birthday != null && Birthday.Length == 10) // dd.mm.yyyy
            {
                // Fixed offsets follow dd.mm.yyyy: for "05.03.1990", Substring(6,4) is 1990,
                // Substring(3,2) is 3 and Substring(0,2) is 5, giving 5 March 1990. Non-digit
                // parts make int.Parse throw, and an impossible day or month makes the DateTime
                // constructor throw.
                birthday = new DateTime(int.Parse(Birthday.Substring(6, 4)), int.Parse(Birthday.Substring(3, 2)), int.Parse(Birthday.Substring(0, 2)));
            }

            return birthday;
        }

        public int GetResultTypeInt()
        {
            int res = 0;
            int val;
            // A null, empty or non-numeric ResultType returns 0, so a failed parse cannot be told
            // apart from a real "0". For example "3" returns 3 and "abc" returns 0.
            if (Int32.TryParse(ResultType, out val))
            {
                res = val;
            }
            return res;
        }
    }
}

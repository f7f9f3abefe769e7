using System;
using System.Runtime.Serialization;

namespace ValmeVan.Domain.Services.NouServices
{
    [DataContract(Namespace = "urn:nou:examschedule")]
    public class GuardFromChop
    {
        [DataMember]
        public Guid ChopGuardId { get; set; }
        [DataMember]
        public int GuardNumberId { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string MiddleName { get; set; }
        [DataMember]
        public DateTime BirthDay { get; set; }
        [DataMember]
        public string Sex { get; set; }
        [DataMember]
        public DateTime PasspDate { get; set; }
        [DataMember]
        public string PasspSer { get; set; }
        [DataMember]
        public string PasspNumber { get; set; }
        [DataMember]
        public string PasspEmit { get; set; }
        [DataMember]
        public string PaspCode { get; set; }
        [DataMember]
        public DateTime? MedDate { get; set; }
        [DataMember]
        public string SpecTrainPlace { get; set; }
        [DataMember]
        public string SpecTrainSer { get; set; }
        [DataMember]
        public string SpecTrainNumber { get; set; }
        [DataMember]
        public string SpecTrainDocName { get; set; }
        [DataMember]
        public string BirthPlaceRegion { get; set; }
        [DataMember]
        public string BirthPlaceArea { get; set; }
        [DataMember]
        public string BirthPlaceLocality { get; set; }
        [DataMember]
        public string RegAddrRegion { get; set; }
        [DataMember]
        public string RegAddrArea { get; set; }
        [DataMember]
        public string RegAddrLocality { get; set; }
        [DataMember]
        public string RegAddrStreet { get; set; }
        [DataMember]
        public string RegAddrHouse { get; set; }
        [DataMember]
        public string RegAddrBld { get; set; }
        [DataMember]
        public string RegAddrHousing { get; set; }
        [DataMember]
        public string RegAddrBarony { get; set; }
        [DataMember]
        public string RegAddrMicroDistrict { get; set; }
        [DataMember]
        public string RegAddrFlat { get; set; }
        [DataMember]
        public string RegAddrPhone { get; set; }
        [DataMember]
        public string CategoryCode { get; set; }
        [DataMember]
        public string OrgName { get; set; }
        [DataMember]
        public string RegionCode { get; set; }
        [DataMember]
        public int VidPp { get; set; }
        [DataMember]
        public int ExamType { get; set; }
        [DataMember]
        public string SchoolNameQu { get; set; }
        [DataMember]
        public string DateGiveQu { get; set; }
        [DataMember]
        public string SvidSerial { get; set; }
        [DataMember]
        public string SvidNumber { get; set; }
        [DataMember]
        public string SvidGiveDate { get; set; }
        [DataMember]
        public string SvidGiveName { get; set; }
        [DataMember]
        public string SvidGivePlace { get; set; }
        [DataMember]
        public DateTime DateFrom { get; set; }
        [DataMember]
        public DateTime? DateTo { get; set; }
        [DataMember]
        public int Status { get; set; }

        public void CorrectPassport()
        {
            if (PasspSer != null)
            {
                PasspSer = PasspSer.Replace(" ", "").Replace("-", "");
                if (PasspSer.Length > 4)
                {
                    PasspSer = PasspSer.Substring(0, 4);
                }
            }

            if (PasspNumber != null)
            {
                PasspNumber = PasspNumber.Replace(" ", "").Replace("-", "");
                if (PasspNumber.Length > 6)
                {
                    PasspNumber = PasspNumber.Substring(0, 6);
                }
            }
        }
    }
}

using Newtonsoft.Json;
using ValmeVan.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;


namespace ValmeVan.Domain.Services.NouServices
{
    public class NouBookingService
    {
        private BellatorContext _context;

        public List<mgo_slov> SlovKat
        {
            get
            {
                return _context.mgo_slov.Where(r => r.nomsl == 7054).ToList();
            }
        }

        public NouBookingService(BellatorContext context)
        {
            _context = context;
        }

        public ChopBookingPackage PrepareChopBookingPackage(List<mgo_dk> itemsDk, Guid scheduleId, Guid chopId)
        {
            var chop = CreateChopForSchedule(chopId);
            var guards = new List<GuardFromChop>();

            foreach (var dk in itemsDk)
            {
                var guard = CreateGuardFromChop(chop, dk.Kli, dk.vidpp, dk.kodkat);
                guards.Add(guard);
            }

            var uids = itemsDk.Select(s => s.UidKli).ToList();
            var documents = GetScans(uids);


            var result = new ChopBookingPackage
            {
                ScheduleId = scheduleId,
                ChopData = chop,
                Guards = guards,
                Documents = documents
            };

            return result;
        }




        public ChopForSchedule CreateChopForSchedule(Guid chopId)
        {
            var chop = _context.mgo_ul.FirstOrDefault(c => c.UidUl == chopId); //получем чоп
            var uvd = _context.mgo_uvd.FirstOrDefault(u => u.UidUvd == chop.UidUvd); //получем уведомление
            var director = _context.mgo_kli.FirstOrDefault(s => s.UidKli == chop.NachUidKli); //получем директора

            var tel = _context.mgo_address.OrderByDescending(d => d.dateot).FirstOrDefault(s => (s.tip == 1 || s.tip == 3) && s.ParentUid == chop.UidUl);//получем телефон
            var mail = _context.mgo_address.OrderByDescending(d => d.dateot).FirstOrDefault(s => (s.tip == 2 || s.tip == 3) && s.ParentUid == chop.UidUl);  //получем почту



            var result = new ChopForSchedule
            {
                ChopId = chop.UidUl,
                ChopNum = chop.ChopNum,
                ShortName = chop.namekrat,
                Name = chop.namefull,
                Ogrn = chop.ogrn,
                Director = director?.Fio,
                OlrrCode = uvd.OlrrCode,
                Region = int.Parse(uvd.region),
                Email = mail?.e_mail,
                TelFact = mail?.telefon, //используем телефон +почтовый адрес от почты
                TelJur = tel?.telefon,
                AddressFact = mail?.addr_full, //используем телефон +почтовый адрес от почты
                AddressJur = tel?.addr_full,


            };

            return result;

        }


        //получаем сканы
        private List<BookingGuardDocument> GetScans(List<Guid?> uids)
        {
            var result = new List<BookingGuardDocument>();

            var docScans = _context.mgo_docscans.Where(w => uids.Contains(w.ParentUid)).ToList();

            foreach (var scan in docScans)
            {

                int type = 0;

                switch (scan.DocType)
                {
                    case 7:
                        type = 3;
                        break;

                    case 11:
                        type = 1;
                        break;

                    case 17:
                        type = 2;
                        break;

                    default:
                        break;
                }

                result.Add(new BookingGuardDocument
                {
                    ChopGuardId = scan.ParentUid,
                    DocumentTypeId = type,
                    FileName = scan.FileName,
                    Source = scan.Content
                });
            }

            return result;
        }


        private GuardFromChop CreateGuardFromChop(ChopForSchedule chopData, mgo_kli kli, int? vidPP = -1, int? kodKat = -1)
        {
            var guard = new GuardFromChop
            {
                GuardNumberId = 0
            };

            if (int.TryParse(kli.SerialNumber, out var num)) guard.GuardNumberId = num;

            guard.ChopGuardId = kli.UidKli;
            guard.LastName = kli.f;
            guard.FirstName = kli.i;
            guard.MiddleName = kli.o;
            guard.BirthDay = kli.birthday ?? default(DateTime);
            guard.Sex = kli.pr_pol;
            guard.Status = kli.pr_status ?? 0;
            guard.DateFrom = kli.dateot ?? DateTime.Now;
            guard.DateTo = kli.datedo ?? default(DateTime);
            guard.OrgName = chopData.ShortName;
            guard.RegionCode = chopData.Region.ToString();
            kodKat = kodKat == -1 ? (int?)kli.kodkat : kodKat;
            var kat = SlovKat.FirstOrDefault(w => w.valsl == kodKat);
            guard.CategoryCode = kat?.rdesc;
            vidPP = vidPP == -1 ? (int?)kli.vidpp : vidPP;
            guard.VidPp = vidPP ?? 1;
            guard.ExamType = 2;


            var docs = _context.mgo_doc.OrderByDescending(o => o.datedoc).Where(d => d.ParentUid == kli.UidKli).ToList();

            mgo_doc passp = null;

            if ((kli.pr_status ?? 0) == 1)
            {
                passp = docs.FirstOrDefault(d => d.tipdoc == 11 && d.doc_status == 1);
            }
            else
            {
                passp = docs.FirstOrDefault(d => d.tipdoc == 11 && d.doc_status != 33);
            }

            if (passp != null)
            {
                guard.PasspDate = passp.datedoc ?? default(DateTime);
                guard.PasspSer = passp.seria;
                guard.PasspNumber = passp.nomdocstr;
                guard.PasspEmit = passp.vidana;
                guard.PaspCode = passp.vidana_code;
            }

            var snils = docs.FirstOrDefault(d => d.tipdoc == 217 && d.doc_status == 1);
            if (snils != null) guard.MedDate = snils.datedoc;

            var edu = docs.FirstOrDefault(d => d.tipdoc == 40 && d.doc_status == 1);
            if (edu != null)
            {
                guard.SpecTrainPlace = edu.vidana;
                guard.SpecTrainSer = edu.seria;
                guard.SpecTrainNumber = edu.nomdocstr;
                guard.SpecTrainDocName = "Диплом " + edu.osn_vidana;

                guard.SchoolNameQu = edu.vidana;
                guard.DateGiveQu = edu.datedoc.HasValue ? edu.datedoc.Value.ToString("dd.MM.yyyy") : "";
            }

            var svid = docs.FirstOrDefault(d => d.tipdoc == 55 && d.doc_status == 1);
            if (svid != null)
            {
                guard.SvidSerial = svid.seria;
                guard.SvidNumber = svid.nomdocstr;
                guard.SvidGiveDate = svid.osn_datedoc.HasValue ? svid.osn_datedoc.Value.ToString("dd.MM.yyyy") : "";
                guard.SvidGiveName = svid.osn_vidana;
                guard.SvidGivePlace = svid.City;
            }

            var adrs = _context.mgo_address.OrderByDescending(o => o.dateot).Where(a => a.ParentUid == kli.UidKli).ToList();
            var birthplace = adrs.FirstOrDefault(a => (a.tip == 8 && a.pr_status != 8));
            if (birthplace != null)
            {
                guard.BirthPlaceRegion = birthplace.obl;
                guard.BirthPlaceArea = birthplace.ron;
                guard.BirthPlaceLocality = birthplace.gor;
            }

            var address = adrs.FirstOrDefault(d => d.tip == 5 && d.pr_status != 8);
            if (address != null)
            {
                guard.RegAddrRegion = address.obl;
                guard.RegAddrArea = address.ron;
                guard.RegAddrLocality = address.gor;
                guard.RegAddrStreet = address.street;
                guard.RegAddrHouse = address.bld;
                guard.RegAddrBld = address.stroen;
                guard.RegAddrHousing = address.korp;
                guard.RegAddrBarony = address.vlad;
                guard.RegAddrMicroDistrict = address.mkrn;
                guard.RegAddrFlat = address.flat;
                guard.RegAddrPhone = address.telefon;
            }

            return guard;
        }
    }

    public class NouObj
    {
        public string NouCode { get; set; }
        public string Name { get; set; }
        public int Port { get; set; }

        public bool IsActive { get; set; }
    }
}

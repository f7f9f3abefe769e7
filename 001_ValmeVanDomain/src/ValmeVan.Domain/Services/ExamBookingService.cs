/*
 * Builds the data objects sent to an external system for guard synchronisation and exam booking,
 * reading guards (mgo_kli), their documents (mgo_doc), addresses (mgo_address), organisations
 * (mgo_ul) and OLRR offices (mgo_uvd). PrepareGuardsForSync filters an organisation's guards and
 * turns each into a GuardFromChop through CreateGuardFromChop, which reads documents, addresses
 * and the organisation through the shared _context. PrepareGuardsForSyncOne does no filtering and
 * uses CreateGuardFromChopOne, which fetches a separate context per guard from the injection
 * kernel. PrepareBooking builds one GuardFromChop per booking row, letting the row's vidpp and
 * kodkat replace the guard's own values, and adds organisation and OLRR data.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models.DTO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Services
{
    /// <summary>
    /// Сервис для подготовки данных бронирования
    /// </summary>
    public partial class ExamBookingService
    {
        /// <summary>
        /// Shared by every method here except CreateGuardFromChopOne, so all their queries run on
        /// the same context instance.
        /// </summary>
        private BellatorContext _context;

        /// <summary>
        /// The context comes from the caller and is kept for the service's lifetime; the service
        /// never creates or replaces it.
        /// </summary>
        public ExamBookingService(BellatorContext context)
        {
            _context = context;
        }

        #region приватные методы
        /// <summary>
        /// Runs as a single count query over all guards of the organisation; rows with pr_status
        /// null or any value other than 1 or 2 are not counted.
        /// </summary>
        private int GetActiveGuardsCount(Guid uidUl)
        {
            return _context.mgo_kli.Where(k => k.UidUl == uidUl && (k.pr_status == 1 || k.pr_status == 2)).Count();
        }

        /// <summary>
        /// Является ли синхронизация первичной. Определяется по отсутствию охранников с непустым регистрационным номером
        /// </summary>
        private bool PrimarySync(Guid uidUl)
        {
            // Returns true when no guard of the organisation has a SerialNumber that is both
            // non-null and non-empty, which includes an organisation with no guards at all.
            return !_context.mgo_kli.Where(k => k.UidUl == uidUl && k.SerialNumber != null && k.SerialNumber != "").Any();
        }

        #endregion

        #region GuardsFromChop

        /// <summary>
        /// Подготовка данных охранников для синхронизации. Если список охранников не передан – извлекает все действующие охранники
        /// </summary>
        public GuardsFromChopDTO PrepareGuardsForSync(Guid uidUl, List<mgo_kli> listKli)
        {
            GuardsFromChopDTO result = new GuardsFromChopDTO();
            result.ChopId = uidUl;
            // First throws InvalidOperationException when no mgo_ul row has this id, so the
            // organisation must exist before calling.
            result.ChopNum = _context.mgo_ul.First(u => u.UidUl == uidUl).ChopNum;
            // Counts every guard of the organisation with pr_status 1 or 2, independent of listKli
            // and of the filter below.
            result.ActiveGuardsCount = GetActiveGuardsCount(uidUl);

            //дата отсечения для архивации заявок для сервера первичной синхронизации
            DateTime dateArc = new DateTime(2018, 1, 1);

            //если синхронизация первичная
            bool primarySyncFlag = PrimarySync(uidUl);

            // Both branches apply the same rule: PrPersonalData true, kodkat neither null nor 0,
            // and then, on primary sync only pr_status 1 with pr_pasp true; otherwise also any
            // other status whose datedo is on or after dateArc. Example: a guard with pr_status 2
            // and a recent datedo is dropped on primary sync but kept later.
            List<mgo_kli> guardsKli;
            // With no list the guards are queried untracked from the database; a supplied list is
            // filtered in memory and is not checked against uidUl, so guards of any organisation
            // in it can pass.
            if (listKli == null)
            {
                //выборка действующих охранников
                guardsKli = _context.mgo_kli.AsNoTracking()
                                            .Where(k => k.UidUl == uidUl && k.PrPersonalData && k.kodkat != null && k.kodkat != 0 && ((primarySyncFlag && k.pr_status == 1 && k.pr_pasp == true)
                        || (!primarySyncFlag && ((k.pr_status == 1 && k.pr_pasp == true) || (k.pr_status != 1 && k.datedo >= dateArc)))))
                                            .ToList();
            }
            else
            {
                //выборка действующих из списка охранников
                guardsKli = listKli.Where(k => k.PrPersonalData && k.kodkat != null && k.kodkat != 0 && ((primarySyncFlag && k.pr_status == 1 && k.pr_pasp == true) || (!primarySyncFlag && ((k.pr_status == 1 && k.pr_pasp == true) || (k.pr_status != 1 && k.datedo >= dateArc))))).ToList();
            }

            // Each guard costs three further queries (documents, addresses, organisation) on the
            // shared context, so the time grows with the number of guards.
            foreach (mgo_kli kli in guardsKli)
            {
                result.Guards.Add(CreateGuardFromChop(kli));
            }

            return result;
        }

        /// <summary>
        /// Подготовить данные по одному охраннику для упаковки в json
        /// </summary>
        public GuardsFromChopDTO PrepareGuardsForSyncOne(Guid uidUl, int chopNum, int activeKliCount, List<mgo_kli> listKli)
        {
            // No database access and no filtering: organisation number and active count are taken
            // as given, and every guard in listKli is converted.
            GuardsFromChopDTO result = new GuardsFromChopDTO();
            result.ChopId = uidUl;
            result.ChopNum = chopNum;
            result.ActiveGuardsCount = activeKliCount;

            // Each guard is built on its own context in CreateGuardFromChopOne rather than on
            // _context.
            foreach (mgo_kli kli in listKli)
            {
                result.Guards.Add(CreateGuardFromChopOne(kli));
            }

            return result;
        }

        /// <summary>
        /// Собрасть в единый объект все данные по кандидату для синхронизации
        /// </summary>
        private GuardFromChop CreateGuardFromChop(mgo_kli kli, int? vidPP = -1, int? kodKat = -1)
        {
            // vidPP and kodKat use -1 to mean take the guard's own value; any other value, null
            // included, is used as passed. Example: kodKat null stays null (null is not equal to
            // -1 under lifted comparison) and becomes "0".
            GuardFromChop result = new GuardFromChop();

            result.GuardNumberId = 0;
            int tmpGuardNumberId = 0;
            // SerialNumber that is null, empty or not an integer leaves GuardNumberId at 0; "123"
            // gives 123.
            if (Int32.TryParse(kli.SerialNumber, out tmpGuardNumberId)) { result.GuardNumberId = tmpGuardNumberId; };

            result.ChopGuardId = kli.UidKli;
            result.LastName = kli.f;
            result.FirstName = kli.i;
            result.MiddleName = kli.o;
            result.Sex = kli.pr_pol;
            // A missing birthday becomes DateTime.MinValue, a missing status 0, and a missing
            // dateot the local time at the moment of building.
            result.BirthDay = kli.birthday.GetValueOrDefault();
            result.Status = kli.pr_status.GetValueOrDefault(0);
            result.DateFrom = kli.dateot.GetValueOrDefault(DateTime.Now);
            result.DateTo = kli.datedo;

            // Обязательно по СЕСа
            if (kodKat == -1)
            {
                kodKat = kli.kodkat;
            }
            // Category is sent as a string: kodkat 5 gives "5", null gives "0".
            result.CategoryCode = kodKat.GetValueOrDefault().ToString();

            // Обязательно по СЕСа
            if (vidPP == -1)
            {
                vidPP = kli.vidpp;
            }
            // Example: PrepareBooking passes null when the booking row has no vidpp, so the
            // guard's own vidpp is skipped and VidPp becomes 1.
            result.VidPp = vidPP.GetValueOrDefault(1);// Как указано в постановлении, по умолчанию первый вид ПП

            result.ExamType = 2;// Пока нет логики определения, какой тест отправляем, по умолчанию это 2 – Т.е. КТ

            //данные по подготовке (паспорт, мед, специальное образование и т.д.) лежат в таблице mgo_doc
            List<mgo_doc> docs = _context.mgo_doc.Where(d => d.ParentUid == kli.UidKli).OrderByDescending(o => o.datedoc).ToList();

            //паспорт
            mgo_doc passp = null;
            // For pr_status other than 1, null included, the latest passport is used whatever its
            // doc_status; for status 1 only a passport with doc_status 1 qualifies.
            if ((kli.pr_status != 1))
            {
                passp = docs.FirstOrDefault(d => d.tipdoc == 11);
            }
            else
            {
                passp = docs.FirstOrDefault(d => d.tipdoc == 11 && d.doc_status == 1);
            }
            if (passp != null)
            {
                result.PasspDate = passp.datedoc.GetValueOrDefault();
                result.PasspSer = passp.seria;
                result.PasspNumber = passp.nomdocstr;
                result.PasspEmit = passp.vidana;
                result.PaspCode = passp.vidana_code;
            }

            //мед. справка
            mgo_doc med = docs.FirstOrDefault(d => d.tipdoc == 217 && d.doc_status == 1);
            // MedDate stays nullable, so a missing certificate date is passed on as null rather
            // than a default date.
            if (med != null)
            {
                result.MedDate = med.datedoc;
            }

            //специальное образование
            mgo_doc spectrain = docs.FirstOrDefault(d => d.tipdoc == 40 && d.doc_status == 1);
            if (spectrain != null)
            {
                result.SpecTrainPlace = spectrain.vidana;
                result.SpecTrainSer = spectrain.seria;
                result.SpecTrainNumber = spectrain.nomdocstr;
                // A null osn_vidana still yields the prefix followed by a space, since string
                // concatenation treats null as empty.
                result.SpecTrainDocName = "Диплом " + spectrain.osn_vidana;

                result.SchoolNameQu = spectrain.vidana;// учебное заведение где получал спецобразование
                // Dates here are sent as dd.MM.yyyy strings, and a missing date gives an empty
                // string, unlike PasspDate, which falls back to DateTime's default.
                result.DateGiveQu = spectrain.datedoc != null ? spectrain.datedoc.Value.ToString("dd.MM.yyyy") : "";// дата выдачи документа о спец.образовании
            }

            //свидетельство о результатах подготовки
            mgo_doc svid = docs.FirstOrDefault(d => d.tipdoc == 55 && d.doc_status == 1);
            if (svid != null)
            {
                result.SvidSerial = svid.seria;
                result.SvidNumber = svid.nomdocstr;
                // The give date comes from osn_datedoc, not from the document's own datedoc used
                // for sorting.
                result.SvidGiveDate = svid.osn_datedoc != null ? svid.osn_datedoc.Value.ToString("dd.MM.yyyy") : "";
                result.SvidGiveName = svid.osn_vidana;
                result.SvidGivePlace = svid.City;
            }
            #region Адреса

            //Адреса
            List<mgo_address> addresses = _context.mgo_address.Where(a => a.ParentUid == kli.UidKli).OrderByDescending(o => o.dateot).ToList();

            //место рождения
            mgo_address b_address = addresses.FirstOrDefault(a => a.tip == 8);
            if (b_address != null)
            {
                result.BirthPlaceRegion = b_address.obl;
                result.BirthPlaceArea = b_address.ron;
                result.BirthPlaceLocality = b_address.gor;
            }

            //место жительства
            mgo_address r_address = addresses.FirstOrDefault(d => d.tip == 5);
            if (r_address != null)
            {
                result.RegAddrRegion = r_address.obl;
                result.RegAddrArea = r_address.ron;
                result.RegAddrLocality = r_address.gor;
                result.RegAddrStreet = r_address.street;
                result.RegAddrHouse = r_address.bld;
                result.RegAddrBld = r_address.stroen;
                result.RegAddrHousing = r_address.korp;
                result.RegAddrBarony = r_address.vlad;
                result.RegAddrMicroDistrict = r_address.mkrn;
                result.RegAddrFlat = r_address.flat;
                result.RegAddrPhone = r_address.telefon;
            }

            #endregion

            // Название организации, в которую устраивается охранник.
            mgo_ul ul = _context.mgo_ul.FirstOrDefault(o => o.UidUl == kli.UidUl);
            // A missing organisation leaves OrgName unset instead of throwing.
            if (ul != null)
            {
                result.OrgName = ul.namefull;
            }

            return result;
        }

        /// <summary>
        /// Создает данные по охранику для синхронизации, на отдельном контексте для быстрого построения списка охранников при первом входе в панель синхронизации, когда список очень велик
        /// </summary>
        private GuardFromChop CreateGuardFromChopOne(mgo_kli kli, int? vidPP = -1, int? kodKat = -1)
        {
            // All document, address and organisation lookups in this method use this context
            // instead of _context; the field mapping is otherwise identical to
            // CreateGuardFromChop, so a change to one mapping must be repeated in the other.
            var localContext = Domain.Helpers.InjectionKernelHelper.Get<ValmeVan.Domain.Entities.BellatorContext>();
            GuardFromChop result = new GuardFromChop();

            result.GuardNumberId = 0;
            int tmpGuardNumberId = 0;
            if (Int32.TryParse(kli.SerialNumber, out tmpGuardNumberId)) { result.GuardNumberId = tmpGuardNumberId; };

            result.ChopGuardId = kli.UidKli;
            result.LastName = kli.f;
            result.FirstName = kli.i;
            result.MiddleName = kli.o;
            result.Sex = kli.pr_pol;
            result.BirthDay = kli.birthday.GetValueOrDefault();
            result.Status = kli.pr_status.GetValueOrDefault(0);
            result.DateFrom = kli.dateot.GetValueOrDefault(DateTime.Now);
            result.DateTo = kli.datedo;

            // Обязательно по СЕСа
            if (kodKat == -1)
            {
                kodKat = kli.kodkat;
            }
            result.CategoryCode = kodKat.GetValueOrDefault().ToString();

            // Обязательно по СЕСа
            if (vidPP == -1)
            {
                vidPP = kli.vidpp;
            }
            result.VidPp = vidPP.GetValueOrDefault(1);// Как указано в постановлении, по умолчанию первый вид ПП

            result.ExamType = 2;// Пока нет логики определения, какой тест отправляем, по умолчанию это 2 – Т.е. КТ

            //данные по подготовке (паспорт, мед, специальное образование и т.д.) лежат в таблице mgo_doc
            List<mgo_doc> docs = localContext.mgo_doc.Where(d => d.ParentUid == kli.UidKli).OrderByDescending(o => o.datedoc).ToList();

            //паспорт
            mgo_doc passp = null;
            if ((kli.pr_status != 1))
            {
                passp = docs.FirstOrDefault(d => d.tipdoc == 11);
            }
            else
            {
                passp = docs.FirstOrDefault(d => d.tipdoc == 11 && d.doc_status == 1);
            }
            if (passp != null)
            {
                result.PasspDate = passp.datedoc.GetValueOrDefault();
                result.PasspSer = passp.seria;
                result.PasspNumber = passp.nomdocstr;
                result.PasspEmit = passp.vidana;
                result.PaspCode = passp.vidana_code;
            }

            //мед. справка
            mgo_doc med = docs.FirstOrDefault(d => d.tipdoc == 217 && d.doc_status == 1);
            if (med != null)
            {
                result.MedDate = med.datedoc;
            }

            //специальное образование
            mgo_doc spectrain = docs.FirstOrDefault(d => d.tipdoc == 40 && d.doc_status == 1);
            if (spectrain != null)
            {
                result.SpecTrainPlace = spectrain.vidana;
                result.SpecTrainSer = spectrain.seria;
                result.SpecTrainNumber = spectrain.nomdocstr;
                result.SpecTrainDocName = "Диплом " + spectrain.osn_vidana;

                result.SchoolNameQu = spectrain.vidana;// учебное заведение где получал спецобразование
                result.DateGiveQu = spectrain.datedoc != null ? spectrain.datedoc.Value.ToString("dd.MM.yyyy") : "";// дата выдачи документа о спец.образовании
            }

            //свидетельство о результатах подготовки
            mgo_doc svid = docs.FirstOrDefault(d => d.tipdoc == 55 && d.doc_status == 1);
            if (svid != null)
            {
                result.SvidSerial = svid.seria;
                result.SvidNumber = svid.nomdocstr;
                result.SvidGiveDate = svid.osn_datedoc != null ? svid.osn_datedoc.Value.ToString("dd.MM.yyyy") : "";
                result.SvidGiveName = svid.osn_vidana;
                result.SvidGivePlace = svid.City;
            }
            #region Адреса

            //Адреса
            List<mgo_address> addresses = localContext.mgo_address.Where(a => a.ParentUid == kli.UidKli).OrderByDescending(o => o.dateot).ToList();

            //место рождения
            mgo_address b_address = addresses.FirstOrDefault(a => a.tip == 8);
            if (b_address != null)
            {
                result.BirthPlaceRegion = b_address.obl;
                result.BirthPlaceArea = b_address.ron;
                result.BirthPlaceLocality = b_address.gor;
            }

            //место жительства
            mgo_address r_address = addresses.FirstOrDefault(d => d.tip == 5);
            if (r_address != null)
            {
                result.RegAddrRegion = r_address.obl;
                result.RegAddrArea = r_address.ron;
                result.RegAddrLocality = r_address.gor;
                result.RegAddrStreet = r_address.street;
                result.RegAddrHouse = r_address.bld;
                result.RegAddrBld = r_address.stroen;
                result.RegAddrHousing = r_address.korp;
                result.RegAddrBarony = r_address.vlad;
                result.RegAddrMicroDistrict = r_address.mkrn;
                result.RegAddrFlat = r_address.flat;
                result.RegAddrPhone = r_address.telefon;
            }

            #endregion

            // Название организации, в которую устраивается охранник.
            mgo_ul ul = localContext.mgo_ul.FirstOrDefault(o => o.UidUl == kli.UidUl);
            if (ul != null)
            {
                result.OrgName = ul.namefull;
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Builds the booking message for one schedule: itemsDk supplies the guards, chopId the
        /// organisation, and uidoc and scheduleId are copied into the result unchanged.
        /// </summary>
        public BookingFromChop PrepareBooking(List<mgo_dk> itemsDk, Guid scheduleId, Guid chopId, Guid uidoc)
        {
            // The program version is sent with the booking as SoftwareVersion.
            string version = Domain.Helpers.AssemblyHelper.GetProgramVersion();

            //данные по свободным кандидатам
            List<GuardFromChop> freeGuards = new List<GuardFromChop>();
            foreach (mgo_dk dk in itemsDk)
            {
                mgo_kli kli = dk.Kli;
                // The booking row's vidpp and kodkat are passed instead of -1, so the guard's own
                // values are never used here; dk.Kli must already be loaded, since its fields are
                // read directly.
                GuardFromChop gd = CreateGuardFromChop(kli, (dk.vidpp != null) ? (int?)dk.vidpp : null, (dk.kodkat != null) ? (int?)dk.kodkat : null);
                freeGuards.Add(gd);
            }
            //данные по организации
            mgo_ul chop = _context.mgo_ul.FirstOrDefault(c => c.UidUl == chopId);
            //данные по ОЛРР организации
            mgo_uvd uvd = _context.mgo_uvd.FirstOrDefault(u => u.UidUvd == chop.UidUvd);

            return new BookingFromChop()
            {
                OlrrCode = uvd.OlrrCode,
                OlrrName = uvd.name_bellator,
                OlrrRegionCode = uvd.region,
                ChopId = chopId,
                ChopNum = chop.ChopNum,
                ChopName = chop.namefull,
                ChopShortName = chop.namekrat,
                ChopOGRN = chop.ogrn,
                Guards = freeGuards,
                ChopDocId = uidoc,
                ScheduleId = scheduleId,
                SoftwareVersion = version,
                ActiveGuardsCount = GetActiveGuardsCount(chopId)
            };
        }

    }
}

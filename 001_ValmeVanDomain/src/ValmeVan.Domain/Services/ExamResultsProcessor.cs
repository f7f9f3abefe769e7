/*
 * Turns the exam results for one booking into exam acts attached to matching guards.
 * ProcessBookingResults fetches the results from the web API, writes them to an encrypted file in
 * the uploads folder, then creates the acts. LoadResultsFromFile sends a results file through the
 * same act step. For each result, AddActsForGuardsByResults derives a category code from the rank
 * and finds guards by serial number or, failing that, by name, birth date and organization type.
 * It then stores one document per guard and has the employees facade recalculate that guard's
 * periodic check term. All methods share the injected context, document repository and facade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Models.DTO;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Helpers;
using System.IO;

namespace ValmeVan.Domain.Services
{
    public class ExamResultsProcessor
    {
        private IDocumentsRepository _docRepos;

        private EmployesFacade _emplFacade;

        private readonly BellatorContext _context;

        public ExamResultsProcessor(BellatorContext context, EmployesFacade emplFacade, IDocumentsRepository docRepos)
        {
            _context = context;
            _emplFacade = emplFacade;
            _docRepos = docRepos;
        }

        /// <summary>
        /// The file is written before any act is created, so a copy of the fetched results exists
        /// even if act creation throws later.
        /// </summary>
        public void ProcessBookingResults(Guid bookingId, string clientId, ProgrKindEnum progKind)
        {
            var results = GetResultsByBookingId(bookingId, clientId, progKind);

            SaveResultsInFile(results, bookingId);

            AddActsForGuardsByResults(results);
        }

        public void SaveResultsInFile(List<ExamResultForChopDTO> results, Guid bookingId)
        {
            string tmpDir = PathHelper.GetAppUploadsDir();
            // The name joins a fixed text, the current local time as dd.MM.yyyy HH.mm and the
            // booking id, and ends with the .exres extension.
            string fPath = Path.Combine(tmpDir, "Результаты из Облака_" + DateTime.Now.ToString("dd.MM.yyyy HH.mm") + "_" + bookingId + ".exres");
            BinaryExchangeServices.Uploads.Serialization.SerializeDataToJsonFileWithEncryption(results, fPath);
        }

        public void LoadResultsFromFile(string fPath)
        {
            // Reads an encrypted JSON list of results from the given path and runs it through the
            // same act creation as a fetched list.
            var results = BinaryExchangeServices.Downloads.Serialization.GetDataFromJsonFileWithEncryption<List<ExamResultForChopDTO>>(fPath);
            AddActsForGuardsByResults(results);
        }

        public void AddActsForGuardsByResults(List<ExamResultForChopDTO> results)
        {
            foreach(var result in results)
            {
                // Document result code: 1 when the exam was passed overall, 2 otherwise.
                short docResult = result.TotalResult ? (short)1 : (short)2;
                // The category code defaults to 51. It keeps that value for ranks with neither r
                // nor k, and for r-ranks other than r4, r5 and r6. The r test runs first, so a
                // rank holding both letters takes the r branch.
                short kodKat = 51;
                if (result.Rank.ToLower().Contains("r"))
                {

                    switch (result.Rank.ToLower())
                    {
                        case "r4":
                            kodKat = 51;
                            break;
                        case "r5":
                            kodKat = 52;
                            break;
                        case "r6":
                            kodKat = 53;
                            break;
                    }

                }
                else if (result.Rank.ToLower().Contains("k"))
                {
                    // Every k is removed and the rest is parsed, so k12 gives 12. A rest that is
                    // not a number throws and stops the whole batch.
                    kodKat = Int16.Parse(result.Rank.ToLower().Replace("k", ""));
                }

                var guardsForExamResult = new List<mgo_kli>();
                //Поиск четкого подходящего охранника по serialNumber
                var srchGuard = _context.mgo_kli.FirstOrDefault(x => x.SerialNumber == result.SerialNumber);
                // A guard with the same serial number is taken on its own. Only when there is none
                // does the looser name match run, and that match may return several guards or
                // none.
                if (srchGuard == null)
                {
                    List<short?> listTipOrgForPp = new List<short?>();
                    // Collects the distinct organization types linked to this category, excluding
                    // type 2; they limit the name match to guards of such organizations.
                    foreach(var t in _context.mgo_tiporg.Where(w=> w.kodkategorii == kodKat && w.tiporg != 2).Select(s=>s.tiporg).Distinct().ToList())
                    {
                        listTipOrgForPp.Add(t);
                    }
                    guardsForExamResult = GetGuardsByFioDrForResult(result, listTipOrgForPp);
                }
                else
                {
                    guardsForExamResult.Add(srchGuard);
                }
                // One document is stored per matched guard, so a result with no match produces no
                // act.
                foreach (var gr in guardsForExamResult)
                {
                    var newEntity = new mgo_doc()
                    {
                        tipdoc = 24,
                        ParentUid = gr.UidKli,
                        ParentType = 4,
                        seria = result.ProtocolSerial,
                        nomdocstr = result.TestNumber.ToString(),
                        datedoc = result.TestDate,
                        vidpp = (short)result.VidPp,
                        kodkat = kodKat,
                        result = docResult,
                        vidana = result.ComissName,
                        doc_status = 1,
                        pr_task = 0,
                        inspector = "admin",
                        pr_hand = "0"
                    };
                    // The document is saved first. The periodic check term is then recalculated
                    // for just this guard, using a one-item list and an empty callback.
                    _docRepos.AddOrUpdateEntity(newEntity);
                    var tmplist = new List<mgo_kli>();
                    tmplist.Add(gr);
                    _emplFacade.RecalcPeriodicCheckTerm(tmplist, s => { });
                }
            }
        }

        public List<mgo_kli> GetGuardsByFioDrForResult(ExamResultForChopDTO result, List<short?> listTipOrgForPp)
        {
            // Names are trimmed and compared case-insensitively, the birth date must match
            // exactly, and only pr_status 1, 2 or 10 counts.
            var kli = _context.mgo_kli.Where(e => e.f.Trim().ToLower() == result.LastName.Trim().ToLower() && e.i.Trim().ToLower() == result.FirstName.Trim().ToLower() && e.o.Trim().ToLower() == result.MiddleName.Trim().ToLower() && e.birthday == result.BirthDay && (e.pr_status==1||e.pr_status==2||e.pr_status==10));
            var ul = _context.mgo_ul.Where(w => listTipOrgForPp.Contains(w.tiporg));

            // The join keeps only guards whose organization's tiporg is in the given list, so an
            // empty list yields no guards.
            var data = from k in kli
                       join o in ul on k.UidUl equals o.UidUl
                       select new { k, o };
            return data.Select(s => s.k).ToList();
        }

        public List<ExamResultForChopDTO> GetResultsByBookingId(Guid bookingId, string clientId, ProgrKindEnum progKind)
        {
            var results = new List<ExamResultForChopDTO>();
            var client = new WebApiClient(progKind, clientId);
            // Chop uses the Chop route and every other program kind uses the Olrr route; both pass
            // the booking id as the query value.
            if (progKind == ProgrKindEnum.Chop) {
                results = client.GetData<List<ExamResultForChopDTO>>(String.Format("api/Chop/GetResultsByBookingId?bookingId={0}", bookingId));
            }
            else
            {
                results = client.GetData<List<ExamResultForChopDTO>>(String.Format("api/Olrr/GetResultsByBookingId?bookingId={0}", bookingId));
            }
            return results;
        }
    }
}

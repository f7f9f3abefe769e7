/*
 * Builds an Excel register of licensed private detectives or private security organisations from a
 * template, and separately counts an organisation's active records whose type code starts with a
 * given prefix. The report picks a worksheet by the template's tipshablon, then for each
 * organisation looks up its newest licence, a linked person, addresses and an identity document
 * through _docRepos, _kliRepos and _addrRepos. One row is written per organisation that passes the
 * filters, starting at row 4. Progress is reported through logAction, and the finished workbook is
 * saved under a temporary name and opened with the shell.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using Syncfusion.XlsIO;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Ninject;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class PassportChopFacade
    {

        /// <summary>
        /// Counts _objRepos records of ul with pr_status 1 whose na_cd_tip_oh begins with inStr;
        /// the Select before Count does not change the count, and a null ul throws.
        /// </summary>
        public int KolTipStarts(mgo_ul ul, string inStr)
        {

            return _objRepos.Entities
                .Where(k => k.UidUl == ul.UidUl && k.pr_status == 1 && k.na_cd_tip_oh.StartsWith(inStr))
                .Select(k => k.UidOhrobj).Count();

        }

        /// <summary>
        /// Fills the register for tipshablon 7 (detectives, organisations of type Org) or 8
        /// (security, type OrgOh); for any other tipshablon only the header in A2 is written and
        /// progress is still reported.
        /// </summary>
        public void PrintReestrLchddExcel(mgo_uvd uvd, ObservableCollection<mgo_ul> orgs, mgo_shablons shablon, DateTime? dateBegin, DateTime? dateEnd, Action<string> logAction)
        {
            ExcelEngine excelEngine = new ExcelEngine();

            // The workbook is created from the template file, so header rows and formatting come
            // from the template; excelEngine must stay alive until the workbook is closed at the
            // end.
            IWorkbook workbook = excelEngine.Excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            // Falls back to the template's active sheet when tipshablon is neither 7 nor 8.
            IWorksheet sheetLchdd = workbook.ActiveSheet;

            switch (shablon.tipshablon)
            {
                case 7:
                    sheetLchdd = workbook.Worksheets["ЛЧДД"];
                    break;
                case 8:
                    sheetLchdd = workbook.Worksheets["ЛЧОД"];
                    break;
            }

            // Activating makes the chosen sheet the one shown when the saved file is opened.
            sheetLchdd.Activate();

            double procent = 0;
            double procentdelta = 0;
            // The first report is "0.00%", before any organisation is processed.
            logAction(procent.ToString("F2") + "%");

            // When the current culture prints dates as dd.MM.yyyy, a null or default begin date is
            // replaced by 1900-01-01, so the later comparison datedoc >= dateBegin is not made
            // against null, which would always be false.
            if (dateBegin.GetValueOrDefault().ToShortDateString() == "01.01.0001")
            {
                dateBegin = new DateTime(1900, 1, 1);
            }

            // A null dateEnd prints the default DateTime's short date in the header.
            sheetLchdd.Range["A" + 2].Text = "с " + dateBegin.GetValueOrDefault().ToShortDateString() + " по " + dateEnd.GetValueOrDefault().ToShortDateString();

            // Each organisation adds an equal share, e.g. 4 organisations give 25 per step,
            // reaching 100.00% after the last; an empty collection gives an infinite share but the
            // loop below never runs.
            procentdelta = 100.00 / orgs.Count();

            // Rows advance only when a row is actually written, so skipped organisations leave no
            // gaps.
            int strExel = 4;

            foreach (mgo_ul ul in orgs)
            {
                procent = procent + procentdelta;
                logAction(procent.ToString("F2") + "%");

                // Only licences in one of these six statuses are considered when finding the
                // newest licence.
                var docStatus = new[]{
                     (short?)GosLicDocStatus.Active,
                     (short?)GosLicDocStatus.Revoked,
                     (short?)GosLicDocStatus.RevokedDebt,
                     (short?)GosLicDocStatus.Expired,
                     (short?)GosLicDocStatus.Duplicate,
                     (short?)GosLicDocStatus.Reissue
                };

                // Reset for every organisation so lookups from a previous one never leak into this
                // row.
                mgo_doc lic = null;
                mgo_kli kli = null;
                mgo_address adr = null;
                mgo_address adrprop = null;
                mgo_doc paskli = null;

                switch (shablon.tipshablon)
                {
                    case 7:
                        if (ul.tiporg == (short?)TipOrg.Org)
                        {
                            // Newest state licence of this organisation by datedoc, restricted to
                            // the accepted statuses.
                            lic = _docRepos.Entities
                                .OrderByDescending(d => d.datedoc)
                                .FirstOrDefault(s => s.tipdoc == (short?)TipDocuments.GosLicense && s.ParentUid == ul.UidUl && docStatus.Contains(s.doc_status));

                            // Takes the first person linked to the organisation; with several, the
                            // store's order decides which one.
                            kli = _kliRepos.Entities.FirstOrDefault(s => s.UidUl == ul.UidUl);

                            if (kli != null)
                            {
                                // Newest active address of the person with tip 5 by dateot,
                                // written to column E.
                                adr = _addrRepos.Entities
                                              .OrderByDescending(d => d.dateot)
                                              .FirstOrDefault(s => s.tip == 5 && s.ParentUid == kli.UidKli && s.pr_status == 1);

                                // Newest active property-type address of the person, written to
                                // column R.
                                adrprop = _addrRepos.Entities
                                              .OrderByDescending(d => d.dateot)
                                              .FirstOrDefault(s => s.tip == (short?)TipAdreses.Property && s.ParentUid == kli.UidKli && s.pr_status == 1);
                            }

                            if (kli != null)
                            {
                                // Newest identity document of the person, shown in column H.
                                paskli = _docRepos.Entities
                                              .OrderByDescending(d => d.datedoc)
                                              .FirstOrDefault(s => s.tipdoc == (short?)TipDocuments.UDL && s.ParentUid == kli.UidKli);
                            }

                            // A row is written only when both the person and the licence exist, so
                            // the null checks on kli and lic inside the block always pass.
                            if (kli != null && lic != null)
                            {
                                // Skips licences whose dateot is default, using the same
                                // culture-dependent string comparison as the begin date.
                                if (lic.dateot.GetValueOrDefault().ToShortDateString() != "01.01.0001")
                                {
                                    // The licence's datedoc must lie in [dateBegin, dateEnd]; a
                                    // null dateEnd leaves the range open, e.g. begin 1900-01-01
                                    // with no end accepts any datedoc from 1900 on.
                                    if (lic.datedoc.GetValueOrDefault() >= dateBegin && (dateEnd == null || lic.datedoc.GetValueOrDefault() <= dateEnd))
                                    {

                                        sheetLchdd.Range["A" + strExel].Text = "Региональный отдел лицензионного контроля";
                                        sheetLchdd.Range["B" + strExel].Text = "Частный детектив";
                                        sheetLchdd.Range["C" + strExel].Text = "Частная детективная (сыскная) деятельность";
                                        if (kli != null) sheetLchdd.Range["D" + strExel].Text = kli.GetFIO();
                                        if (adr != null) sheetLchdd.Range["E" + strExel].Text = adr.addr_full;
                                        sheetLchdd.Range["F" + strExel].Text = ul.ogrn;
                                        sheetLchdd.Range["G" + strExel].Text = ul.inn;
                                        if (paskli != null) sheetLchdd.Range["H" + strExel].Text = paskli.GetPassportSNDV();
                                        if (lic != null) sheetLchdd.Range["I" + strExel].Text = lic.GetDocSNDateOt() + " (до " + lic.datedo.GetValueOrDefault().ToShortDateString() + ")";
                                        if (lic != null) sheetLchdd.Range["J" + strExel].Text = String.IsNullOrWhiteSpace(lic.anul_nomdocstr) ? lic.GetDocSNDateOt() : lic.GetAnulDocND();
                                        if (lic != null) sheetLchdd.Range["K" + strExel].Text = lic.datedoc.GetValueOrDefault().ToShortDateString();
                                        // Column L is filled only when pr_task equals 8.
                                        if (lic != null && lic.pr_task == 8) sheetLchdd.Range["L" + strExel].Text = lic.GetDocSNDateOt() + " (до " + lic.datedo.GetValueOrDefault().ToShortDateString() + ")";
                                        // The status date goes to M, P or Q depending on which of
                                        // three statuses the licence has; columns N and O are
                                        // never written.
                                        if (lic != null && lic.doc_status == (short?)GosLicDocStatus.RevokedDebt) sheetLchdd.Range["M" + strExel].Text = lic.dt_status.GetValueOrDefault().ToShortDateString();
                                        if (lic != null && lic.doc_status == (short?)GosLicDocStatus.Revoked) sheetLchdd.Range["P" + strExel].Text = lic.dt_status.GetValueOrDefault().ToShortDateString();
                                        if (lic != null && lic.doc_status == (short?)GosLicDocStatus.Expired) sheetLchdd.Range["Q" + strExel].Text = lic.dt_status.GetValueOrDefault().ToShortDateString();
                                        if (adrprop != null) sheetLchdd.Range["R" + strExel].Text = adrprop.addr_full;
                                        // A null birthday prints the default date.
                                        if (kli != null) sheetLchdd.Range["S" + strExel].Text = kli.birthday.GetValueOrDefault().ToShortDateString();
                                        strExel++;
                                    }
                                }
                            }
                        }
                        break;
                    case 8:
                        // Only organisations of type OrgOh are reported under this template.
                        if (ul.tiporg == (short?)TipOrg.OrgOh)
                        {
                            lic = _docRepos.Entities
                                .OrderByDescending(d => d.datedoc)
                                .FirstOrDefault(s => s.tipdoc == (short?)TipDocuments.GosLicenseOh && s.ParentUid == ul.UidUl && docStatus.Contains(s.doc_status));

                            // The person must hold one of two positions, CEO or manager; their
                            // identity document fills column H.
                            kli = _kliRepos.Entities.FirstOrDefault(s => s.UidUl == ul.UidUl && (s.dolg == (short?)TypeDisp.CEODisp || s.dolg == (short?)TypeDisp.Manager));

                            // Unlike the detective branch, the address belongs to the organisation
                            // itself, newest active actual or legal address.
                            adr = _addrRepos.Entities
                                          .OrderByDescending(d => d.dateot)
                                          .FirstOrDefault(s => s.ParentUid == ul.UidUl && s.pr_status == 1 && (s.tip == (short?)TipAdreses.Fact || s.tip == (short?)TipAdreses.Ur));

                            if (kli != null)
                            {
                                paskli = _docRepos.Entities
                                              .OrderByDescending(d => d.datedoc)
                                              .FirstOrDefault(s => s.tipdoc == (short?)TipDocuments.UDL && s.ParentUid == kli.UidKli);
                            }

                            // Same gate as the detective branch: both person and licence are
                            // needed before the date checks.
                            if (kli != null && lic != null)
                            {
                                if (lic.dateot.GetValueOrDefault().ToShortDateString() != "01.01.0001")
                                {
                                    if (lic.datedoc.GetValueOrDefault() >= dateBegin && (dateEnd == null || lic.datedoc.GetValueOrDefault() <= dateEnd))
                                    {

                                        sheetLchdd.Range["A" + strExel].Text = "Региональный отдел лицензионного контроля";
                                        sheetLchdd.Range["B" + strExel].Text = "Частная охранная организация";
                                        sheetLchdd.Range["C" + strExel].Text = "Частная охранная деятельность";
                                        // Column D holds the organisation's full name instead of a
                                        // person's name; columns R and S are not written in this
                                        // branch.
                                        sheetLchdd.Range["D" + strExel].Text = ul.namefull;
                                        if (adr != null) sheetLchdd.Range["E" + strExel].Text = adr.addr_full;
                                        sheetLchdd.Range["F" + strExel].Text = ul.ogrn;
                                        sheetLchdd.Range["G" + strExel].Text = ul.inn;
                                        if (paskli != null) sheetLchdd.Range["H" + strExel].Text = paskli.GetPassportSNDV();
                                        if (lic != null) sheetLchdd.Range["I" + strExel].Text = lic.GetDocSNDateOt() + " (до " + lic.datedo.GetValueOrDefault().ToShortDateString() + ")";
                                        if (lic != null) sheetLchdd.Range["J" + strExel].Text = String.IsNullOrWhiteSpace(lic.anul_nomdocstr) ? lic.GetDocSNDateOt() : lic.GetAnulDocND();
                                        if (lic != null) sheetLchdd.Range["K" + strExel].Text = lic.datedoc.GetValueOrDefault().ToShortDateString();
                                        if (lic != null && lic.pr_task == 8) sheetLchdd.Range["L" + strExel].Text = lic.GetDocSNDateOt() + " (до " + lic.datedo.GetValueOrDefault().ToShortDateString() + ")";
                                        if (lic != null && lic.doc_status == (short?)GosLicDocStatus.RevokedDebt) sheetLchdd.Range["M" + strExel].Text = lic.dt_status.GetValueOrDefault().ToShortDateString();
                                        if (lic != null && lic.doc_status == (short?)GosLicDocStatus.Revoked) sheetLchdd.Range["P" + strExel].Text = lic.dt_status.GetValueOrDefault().ToShortDateString();
                                        if (lic != null && lic.doc_status == (short?)GosLicDocStatus.Expired) sheetLchdd.Range["Q" + strExel].Text = lic.dt_status.GetValueOrDefault().ToShortDateString();
                                        strExel++;
                                    }
                                }
                            }
                        }
                        break;
                }
            }

            // The output goes to a temporary file named after the template, so the template itself
            // is never overwritten.
            string fn = TemplatesHelper.GetTmpFileName(shablon.namefile);
            workbook.SaveAs(fn);
            workbook.Close();
            // The engine is disposed only after the workbook is saved and closed.
            excelEngine.Dispose();

            // Opens the saved file with the application associated with its extension.
            System.Diagnostics.Process.Start(fn);
        }

    }
}

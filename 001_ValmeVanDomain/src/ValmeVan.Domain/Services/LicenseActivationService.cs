/*
 * Reactivates and renews organization licence keys through a remote activation service and logs a
 * text report with one line per organization. UpdateLicense reactivates keys checked with the old
 * key algorithm, for active organizations not yet marked as auto-refreshed. RenewLicense renews
 * keys whose term ends within 30 days, after a one-time SendRegisteredChopData run. Both build a
 * device fingerprint and licence file text per organization and call ActivationService with its
 * ChopNum. Any non-empty key goes to ApplyNewChopLicenseKey, which stores it, sets the
 * auto-refreshed mark and syncs ChopNum. Exceptions are caught inside each method and logged.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Models.DTO;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services.CloudServices;
using ValmeVan.Domain.Services.Old;
using ValmeVan.Presentation.Infrastructure;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ValmeVan.Domain.Services
{
    public sealed class LicenseActivationService
    {
        private BellatorContext _context;
        private SettingsService _settingsService;
        private OrganizationsFacade _orgFacade;
        private readonly IOrganizationsRepository _orgsRepos;
        private ISettingsRepository _settingsRepository;

        public LicenseActivationService(BellatorContext context, SettingsService settingsService, OrganizationsFacade orgFacade, IOrganizationsRepository orgsRepos, ISettingsRepository settingsRepository)
        {
            this._context = context;
            this._settingsService = settingsService;
            this._orgFacade = orgFacade;
            this._orgsRepos = orgsRepos;
            this._settingsRepository = settingsRepository;
        }

        internal void UpdateLicense()
        {
            try
            {
                var report = new StringBuilder();
                // Only rows with tiporg 107 and pr_status 1 are visited.
                var chopList = _context.mgo_ul.Where(u => u.tiporg == 107 && u.pr_status == 1).ToList();
                foreach (var chop in chopList)
                {
                    // Skips organizations the settings service reports as auto-refreshed;
                    // ApplyNewChopLicenseKey sets that mark through SetChopAutoRefreshedLicense
                    // after storing a new key.
                    if (!_settingsService.IsChopAutoRefreshedLicense(chop.UidUl))
                    {
                        var lickeyOld = chop.lickey;

                        string termOfUse = Old.OldKeyAlg.GetTermOfUse(lickeyOld, chop.UidUl, chop.namekrat, chop.ogrn);
                        // Reactivation needs both a valid old licence and a non-blank term;
                        // otherwise the organization only gets a report line.
                        if (!Old.OldKeyAlg.HaveLicense(lickeyOld, chop.UidUl, chop.namekrat, chop.ogrn) || String.IsNullOrWhiteSpace(termOfUse))
                        {
                            report.AppendLine("Чоп " + chop.namekrat + " не имеет активной лицензии. Автоматическое обновление активации НЕВОЗМОЖНО.");
                        }
                        else if (!chop.IsSynced)
                        {
                            report.AppendLine("Чоп " + chop.namekrat + " не синхронизировался с ЛРР. Автоматическое обновление активации НЕВОЗМОЖНО.");
                        }
                        else
                        {
                            Logger.WriteLog("Попытка переактивации для " + chop.namekrat, "");
                            // A fresh Guid per organization is passed to both the fingerprint call
                            // and the licence file text, so the two belong to the same request.
                            System.Guid tmpGuid = System.Guid.NewGuid();
                            Aldaza.LicenseService.WcfLicenseService wcfLLSService = new Aldaza.LicenseService.WcfLicenseService();
                            string fPdevice = wcfLLSService.GetFingerPrint(tmpGuid);
                            // The access code is the term encoded with the organization id,
                            // followed by that id as text.
                            string accessCode = wcfLLSService.EncodeWithGuid(termOfUse, chop.UidUl) + chop.UidUl;
                            string licenseFileText = _orgFacade.GetLicenseFileText(chop, fPdevice, tmpGuid);
                            string newKey = new ActivationService().GetReActivation(chop.ChopNum, licenseFileText, accessCode);
                            // A blank key from the service is reported as an earlier automatic
                            // renewal, not as an error.
                            if (String.IsNullOrWhiteSpace(newKey))
                            {
                                report.AppendLine("Чоп " + chop.namekrat + " уже продлевал автоматически лицензию ранее.");
                            }
                            else
                            {
                                ApplyNewChopLicenseKey(chop.UidUl, newKey);
                                report.AppendLine("Лицензия по " + chop.namekrat + " автоматически обновлена");
                            }
                        }
                    }
                }
                // The report is logged once, after the loop. An exception on any organization
                // skips the remaining ones and this report, leaving only the error line.
                Logger.WriteLog(report.ToString(), "");
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Ошибка автообновления лицензии: " + ex.ToString(), "");
            }
        }

        internal void RenewLicense()
        {
            // A missing setting counts as blank. The one-time send therefore runs on each call
            // until SendRegisteredChopData saves the value 1 after finishing without error.
            var sendRegisteredChopData = _settingsRepository.GetSettingBySettingType("SendRegisteredChopData") ?? "";

            if (String.IsNullOrWhiteSpace(sendRegisteredChopData))
            {
                // This call runs outside the try below but catches its own exceptions, so a failed
                // send does not stop renewal and is retried on the next call.
                SendRegisteredChopData();
            }

            try
            {
                var report = new StringBuilder();
                var chopList = _context.mgo_ul.Where(u => u.tiporg == 107 && u.pr_status == 1).ToList();

                Aldaza.LicenseService.WcfLicenseService wcfLLSService = new Aldaza.LicenseService.WcfLicenseService();
                Guid fPguid = Guid.NewGuid();
                // The fingerprint is set on KeyAlg once, before the loop and every KeyAlg call in
                // it.
                KeyAlg.SetFingerPrint(wcfLLSService.GetFingerPrint(fPguid) + fPguid);

                foreach (var chop in chopList)
                {
                    // Unlike UpdateLicense, renewal does not consult the auto-refreshed mark.
                    string licenseKey = chop.lickey;
                    string termOfUse = KeyAlg.GetTermOfUse(licenseKey, chop.UidUl, chop.namekrat, chop.ogrn);
                    DateTime dateNow = DateTime.Now;
                    DateTime renewalDate = dateNow.AddYears(1);
                    // The term must parse exactly as dd.MM.yyyy; otherwise the organization is
                    // skipped with no report line.
                    if (DateTime.TryParseExact(termOfUse, "dd.MM.yyyy", CultureInfo.InvariantCulture,
                        DateTimeStyles.None, out renewalDate))
                    {
                        // Renewal starts when 30 days or fewer remain. A term 20 days ahead
                        // qualifies and one 45 days ahead does not; a term already past gives a
                        // negative count and also qualifies.
                        if ((renewalDate - dateNow).TotalDays <= 30)
                        {

                            if (!chop.IsSynced)
                            {
                                report.AppendLine("Чоп " + chop.namekrat + " не синхронизировался с ЛРР. Автоматическое обновление лицензии НЕВОЗМОЖНО.");
                            }
                            else
                            {
                                Logger.WriteLog("Попытка продления лицензии для " + chop.namekrat, "");
                                Guid tmpGuid = Guid.NewGuid();
                                string fPdevice = wcfLLSService.GetFingerPrint(tmpGuid);
                                string licenseFileText = _orgFacade.GetLicenseFileText(chop, fPdevice, tmpGuid);
                                string newKey = new ActivationService().GetRenewLicense(chop.ChopNum, licenseFileText);
                                // A blank key means the service had no licence to renew for this
                                // ChopNum.
                                if (String.IsNullOrWhiteSpace(newKey))
                                {
                                    report.AppendLine("Чоп " + chop.namekrat + " не имеет лицензии для продления.");
                                }
                                else {

                                    ApplyNewChopLicenseKey(chop.UidUl, newKey);
                                    report.AppendLine("Лицензия по " + chop.namekrat + " автоматически обновлена");
                                }
                            }
                        }
                    }
                }
                Logger.WriteLog(report.ToString(), "");
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Ошибка автообновления лицензии: " + ex.ToString(), "");
            }
        }

        public void ApplyNewChopLicenseKey(Guid uidUl, string key)
        {
            var chop = _orgsRepos.Entities.FirstOrDefault(o => o.UidUl == uidUl);
            // With the same key nothing is saved and the auto-refreshed mark is not set.
            if (chop.lickey == key)
            {
                return;
            }
            // The key is stored and the mark set before the new key is decoded, so the access-code
            // step below only adjusts ChopNum or logs.
            chop.lickey = key;
            _orgsRepos.AddOrUpdateEntity(chop);
            _settingsService.SetChopAutoRefreshedLicense(uidUl);
            // Decodes the access code from the new key together with the organization's UidUl,
            // namekrat and ogrn.
            Domain.Models.DTO.AccessCode accessCode = KeyAlg.GetAccessCode(chop.lickey, chop.UidUl, chop.namekrat, chop.ogrn);
            if (accessCode != null && accessCode.ChopNum != null)
            {
                // ChopNum from the key must parse as an integer. A second save happens only when
                // it differs from the stored number.
                int chopNum = int.Parse(accessCode.ChopNum);
                if (chopNum != chop.ChopNum)
                {
                    chop.ChopNum = chopNum;
                    _orgsRepos.AddOrUpdateEntity(chop);
                }
            }
            else
            {
                Logger.WriteLog("Ключ активации не подоходит к данному типу программы", "");
            }
        }
        public void SendRegisteredChopData()
        {
            try
            {
                var report = new StringBuilder();
                // Every organization with a positive ChopNum is sent, whatever its type or status.
                var chopList = _context.mgo_ul.Where(w => w.ChopNum > 0).ToList();

                Aldaza.LicenseService.WcfLicenseService wcfLLSService = new Aldaza.LicenseService.WcfLicenseService();
                Guid fPguid = Guid.NewGuid();
                KeyAlg.SetFingerPrint(wcfLLSService.GetFingerPrint(fPguid) + fPguid);

                foreach (var chop in chopList)
                {
                    Logger.WriteLog("SendRegisteredChopData: " + chop.namekrat, "");
                    Guid tmpGuid = Guid.NewGuid();
                    string fPdevice = wcfLLSService.GetFingerPrint(tmpGuid);
                    string licenseFileText = _orgFacade.GetLicenseFileText(chop, fPdevice, tmpGuid);
                    new ActivationService().SendRegisteredChopData(chop.ChopNum, licenseFileText);
                    report.AppendLine($"{chop.namekrat}: SendRegisteredChopData выполнено.");
                }
                // The setting is saved only after every organization has been sent. An exception
                // midway leaves it unset, so the next RenewLicense call resends the whole list.
                _settingsRepository.SaveSetting("SendRegisteredChopData", "1");
                Logger.WriteLog("Разовая отправка SendRegisteredChopData отключена после успешного завершения", "");

                Logger.WriteLog(report.ToString(), "");
            }
            catch (Exception ex)
            {
                Logger.WriteLog("Ошибка SendRegisteredChopData: " + ex.ToString(), "");
            }
        }
    }
}

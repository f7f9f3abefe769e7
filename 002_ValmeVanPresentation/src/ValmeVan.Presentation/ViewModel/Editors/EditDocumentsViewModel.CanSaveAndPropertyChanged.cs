/*
 * Decides whether the document editor may save, and keeps the edited document's fields consistent
 * while the user types. Both methods look up the document kind for CurrentEntity.tipdoc and branch
 * on its NumTemplate, so each template has its own required fields and its own reactions to edits.
 * The property-changed handler fills in or recomputes dates, derives vidana text, strips
 * characters and clears dependent selections. Those changes feed back into the save check: for
 * example, template 70 clears osn_uidoc whenever its inputs change, which blocks saving until a
 * value is picked again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Models.DTO;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.Services;
using ValmeVan.Presentation.ViewModel.Messages;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Presentation.ViewModel.Links.FindForm;
using ValmeVan.Presentation.Views.Document;
using Key = System.Windows.Input.Key;



namespace ValmeVan.Presentation.ViewModel.Editors
{
    public partial class EditDocumentsViewModel : EditorBaseViewModel<mgo_doc>
    {
        /// <summary>
        /// Returns true only when the base check passes and the fields required by the current
        /// template are filled in. Any template number not listed in the switch falls through to
        /// false, so a new template cannot be saved until a case is added for it.
        /// </summary>
        protected override bool CanExecuteSaveCommandMethod()
        {
            // IsNew is read before the base check runs, and this copy is what templates 68, 12, 28
            // and 70 test, so those templates can only be saved as new documents.
            var isNew = IsNew;
            // The base result gates everything else, so the per-template rules below can only
            // narrow what the base allows, never widen it.
            if (!base.CanExecuteSaveCommandMethod()) return false;
            if (IsMultipleEdit)
            {
                // In multiple edit mode the per-template field rules are skipped entirely, and
                // saving only needs at least one changed property.
                return ChangedProperties.Count > 0;
            }
            // The template number, not tipdoc itself, picks the rule set, so several document
            // types that share a template also share one set of required fields.
            var document = DocumentsFacade.GetDocumentKindByType(CurrentEntity.tipdoc);

            switch (document.NumTemplate)
            {

                #region ReqResult

                case 11:
                    // The ToString checks test whether a value is set: a null nullable value
                    // formats as an empty string, so for example an unset datedoc fails the check.
                    return !string.IsNullOrEmpty(CurrentEntity.seria) && !string.IsNullOrEmpty(CurrentEntity.nomdocstr)
                           && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString()) && !string.IsNullOrEmpty(CurrentEntity.vidana_code)
                           && !string.IsNullOrEmpty(CurrentEntity.vidana);
                case 17:
                    return !string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString()) && !string.IsNullOrEmpty(CurrentEntity.datedo.ToString()) && !string.IsNullOrEmpty(CurrentEntity.vidana);
                case 16:
                    // Besides the entity's own fields, template 16 needs a non-empty UidKxoor on
                    // the linked DgDocumentsRsla object.
                    return !string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.vidana)
                           && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString()) && !string.IsNullOrEmpty(CurrentEntity.datedo.ToString())
                           && !string.IsNullOrEmpty(CurrentEntity.dateot.ToString())
                           && DgDocumentsRsla.UidKxoor != Guid.Empty;
                case 205:
                    return !string.IsNullOrEmpty(CurrentEntity.vidana);
                case 40:

                    return !string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString())
                           && !string.IsNullOrEmpty(CurrentEntity.vidana) && !string.IsNullOrEmpty(CurrentEntity.osn_vidana);
                case 217:// Продление разрешения ведения ОР
                    // Template 217 can serve more than one tipdoc. Only tipdoc 217 also needs a
                    // MedForma greater than zero, with null counted as 0. Other types on this
                    // template need just the three text and date fields.
                    if (CurrentEntity.tipdoc == 217)
                        return !string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString())
                               && !string.IsNullOrEmpty(CurrentEntity.vidana) && (CurrentEntity.MedForma ?? 0) > 0;
                    if (!string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString()) && !string.IsNullOrEmpty(CurrentEntity.vidana))
                        return true;
                    return false;
                case 55: // Предостережение
                    return (!string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.kodkat.ToString())
                            && !string.IsNullOrEmpty(CurrentEntity.osn_datedoc.ToString()) && !string.IsNullOrEmpty(CurrentEntity.osn_vidana));
                case 35: // план проверок
                    // Template 35 needs the user's can_full right together with one of these: the
                    // document is new, pr_hand is "1", or the program type is Undefined and
                    // ProgType is 1 or null. Otherwise it is never savable, however complete the
                    // fields are.
                    if ((IsNew || CurrentEntity.pr_hand == "1"
                         || (ProgramContext.ProgramType == ProgramTypes.Undefined && (CurrentEntity.ProgType == 1 || CurrentEntity.ProgType == null)))
                        && ProgramContext.CurrentUser.can_full)
                    {
                        // kodkat, vidpp and result must each be strictly positive, so a zero value
                        // blocks saving just as a missing one does.
                        if (!string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString())
                        && !string.IsNullOrEmpty(CurrentEntity.vidana) && CurrentEntity.kodkat > 0 && CurrentEntity.vidpp > 0
                        && CurrentEntity.result > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                case 20: // Распоряжение
                    // Template 20 checks the linked DkDocumentsPrikaz for a non-empty UidKli in
                    // place of the vidana field.
                    if (!string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString())
                        && DkDocumentsPrikaz.UidKli != Guid.Empty)
                        return true;
                    return false;
                case 8: //заключение об отсутствии противоречий...
                case 39: //Боеприпасы
                    // Templates 8 and 39 share one rule. In the Fasad program type they
                    // additionally need osn_nomdocstr and osn_datedoc. Other program types need
                    // only the entity's own numbers, dates and vidana.
                    if (ProgramContext.ProgramType == ProgramTypes.Fasad)
                    {
                        if (!string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.LicNumErul) &&
                            !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString()) && !string.IsNullOrEmpty(CurrentEntity.dateot.ToString()) &&
                            !string.IsNullOrEmpty(CurrentEntity.datedo.ToString()) && !string.IsNullOrEmpty(CurrentEntity.osn_nomdocstr) &&
                            !string.IsNullOrEmpty(CurrentEntity.osn_datedoc.ToString()) && !string.IsNullOrEmpty(CurrentEntity.vidana))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.LicNumErul) &&
                            !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString()) && !string.IsNullOrEmpty(CurrentEntity.dateot.ToString()) &&
                            !string.IsNullOrEmpty(CurrentEntity.datedo.ToString()) && !string.IsNullOrEmpty(CurrentEntity.vidana))
                        {
                            return true;
                        }
                    }

                    return false;
                case 18:
                case 116:
                case 129: // Лицензия
                    // Templates 18, 116 and 129 share this rule, which needs the seria, both dates
                    // of the validity range and the base document's number and date.
                    if (!string.IsNullOrEmpty(CurrentEntity.seria) && !string.IsNullOrEmpty(CurrentEntity.nomdocstr) &&
                        !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString())
                        && !string.IsNullOrEmpty(CurrentEntity.dateot.ToString()) && !string.IsNullOrEmpty(CurrentEntity.datedo.ToString()) &&
                        !string.IsNullOrEmpty(CurrentEntity.osn_nomdocstr) &&
                        !string.IsNullOrEmpty(CurrentEntity.osn_datedoc.ToString()) && !string.IsNullOrEmpty(CurrentEntity.vidana))
                        return true;
                    return false;
                case 106: // Приостановление действия лицензии
                    // Template 106 needs osn_vidana and anul_vidana in place of the base
                    // document's number and date.
                    if (!string.IsNullOrEmpty(CurrentEntity.seria) && !string.IsNullOrEmpty(CurrentEntity.nomdocstr) &&
                        !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString())
                        && !string.IsNullOrEmpty(CurrentEntity.dateot.ToString()) && !string.IsNullOrEmpty(CurrentEntity.datedo.ToString()) &&
                        !string.IsNullOrEmpty(CurrentEntity.osn_vidana) && !string.IsNullOrEmpty(CurrentEntity.anul_vidana)
                        && !string.IsNullOrEmpty(CurrentEntity.vidana))
                        return true;
                    return false;
                case 101: // Возобновление действия лицензии
                    if (!string.IsNullOrEmpty(CurrentEntity.seria) && !string.IsNullOrEmpty(CurrentEntity.nomdocstr) &&
                        !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString()) &&
                        !string.IsNullOrEmpty(CurrentEntity.osn_nomdocstr) &&
                        !string.IsNullOrEmpty(CurrentEntity.osn_datedoc.ToString()) && !string.IsNullOrEmpty(CurrentEntity.vidana))
                        return true;
                    return false;
                case 19: //Распоряжение ГИАЦ
                    if (!string.IsNullOrEmpty(CurrentEntity.nomdocstr) &&
                        !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString()) && !string.IsNullOrEmpty(CurrentEntity.datedo.ToString()))
                        return true;
                    return false;
                case 306: // ответ на заявку о созд ЦО
                    if (!string.IsNullOrEmpty(CurrentEntity.nomdocstr) &&
                        !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString()) && !string.IsNullOrEmpty(CurrentEntity.vidana))
                        return true;
                    return false;
                case 22:
                case 4:
                case 214:
                case 1:
                case 305:
                    // The five templates listed above need only a number and a document date.
                    if (!string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString()))
                        return true;
                    return false;
                case 48: //Справка о достоверности сведений
                    if (!string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString())
                        && !string.IsNullOrEmpty(CurrentEntity.datedo.ToString()) && !string.IsNullOrEmpty(CurrentEntity.vidana))
                        return true;
                    return false;
                case 23:
                    // Template 23 takes most of its required values from DocProvUL; only datedoc
                    // comes from the entity.
                    if (!string.IsNullOrEmpty(CurrentEntity.datedoc.ToString()) && !string.IsNullOrEmpty(DocProvUL.kemprov)
                        && !string.IsNullOrEmpty(DocProvUL.tip.ToString()) && !string.IsNullOrEmpty(DocProvUL.po_target.ToString())
                        && !string.IsNullOrEmpty(DocProvUL.rezult_cd.ToString()))
                        return true;
                    return false;
                case 27:
                    // Template 27 needs the vl value of DocRekvPunkt along with the entity's own
                    // and base document fields.
                    if (!string.IsNullOrEmpty(CurrentEntity.datedoc.ToString()) && !string.IsNullOrEmpty(CurrentEntity.nomdocstr)
                        && !string.IsNullOrEmpty(CurrentEntity.osn_nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.osn_datedoc.ToString())
                        && !string.IsNullOrEmpty(CurrentEntity.osn_vidana) && !string.IsNullOrEmpty(DocRekvPunkt.vl)
                        && !string.IsNullOrEmpty(CurrentEntity.dateot.ToString()) && !string.IsNullOrEmpty(CurrentEntity.datedo.ToString()))
                        return true;
                    return false;
                case 29:
                    if (!string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString())
                        && !string.IsNullOrEmpty(CurrentEntity.datedo.ToString()) && !string.IsNullOrEmpty(CurrentEntity.vidana))
                        return true;
                    return false;
                case 30:
                    // Template 30 needs both linked objects to carry a non-empty identifier,
                    // UidKxoor and UidKli.
                    if (!string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString())
                        && !string.IsNullOrEmpty(CurrentEntity.dateot.ToString())
                        && !string.IsNullOrEmpty(CurrentEntity.datedo.ToString()) && !string.IsNullOrEmpty(CurrentEntity.vidana)
                        && DgDocumentsRsla.UidKxoor != Guid.Empty &&
                        DkDocumentsPrikaz.UidKli != Guid.Empty)
                        return true;
                    return false;
                case 307:
                    if (!string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString())
                        && !string.IsNullOrEmpty(CurrentEntity.dateot.ToString()) &&
                        !string.IsNullOrEmpty(CurrentEntity.datedo.ToString()))
                        return true;
                    return false;
                case 33:
                    if (!string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString())
                        && !string.IsNullOrEmpty(CurrentEntity.osn_vidana))
                        return true;
                    return false;
                case 68:
                    // Template 68 needs only a document date, but only while the document is new.
                    if (isNew && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString()))
                        return true;
                    return false;
                case 12:
                    if (isNew && !string.IsNullOrEmpty(CurrentEntity.nomdocstr)
                        && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString()) && !string.IsNullOrEmpty(CurrentEntity.datedo.ToString())
                        && !string.IsNullOrEmpty(CurrentEntity.keyso))
                        return true;
                    return false;
                case 28:
                    if (isNew && !string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString())
                        && !string.IsNullOrEmpty(CurrentEntity.osn_vidana))
                        return true;
                    return false;
                case 70:
                    // Template 70 needs both UidNou and osn_uidoc to be non-null and non-empty,
                    // and a doc_status other than 34. The handler below clears osn_uidoc whenever
                    // UidNou, osn_datedoc or anul_datedoc changes, which forces the user to choose
                    // it again before saving.
                    if (isNew && !string.IsNullOrEmpty(CurrentEntity.nomdocstr) && !string.IsNullOrEmpty(CurrentEntity.datedoc.ToString())
                        && !string.IsNullOrEmpty(CurrentEntity.osn_datedoc.ToString()) && CurrentEntity.UidNou != null
                        && CurrentEntity.UidNou != Guid.Empty && CurrentEntity.osn_uidoc != null && CurrentEntity.osn_uidoc != Guid.Empty
                        && CurrentEntity.doc_status != 34)
                        return true;
                    return false;
            }

            #endregion

            return false;
        }

        /// <summary>
        /// Runs for each change of a CurrentEntity property and reacts by the property name in e.
        /// Several branches set other entity properties, so one edit can update several dependent
        /// fields at once.
        /// </summary>
        private void CurrentEntity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // For existing documents, every property change stamps the edit time and the current
            // user's login and short name on the entity, so saving any edit records who last
            // changed it.
            if (!IsNew)
            {
                //уставнавливаю здесь для решения множественного изменения
                CurrentEntity.DateEdit = DateTime.Now;
                CurrentEntity.inspector = ProgramContext.CurrentUser.login;
                CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
            }
            var document = DocumentsFacade.GetDocumentKindByType(CurrentEntity.tipdoc);
            var documentsFacade = InjectionKernelHelper.Get<DocumentsFacade>();
            // pr_task is passed to the term calculation only for template 16; every other template
            // calculates with 0.
            short pr_task = 0;
            if (document.NumTemplate == 16)
                pr_task = CurrentEntity.pr_task ?? 0;
            // On template 12 a new keyso invalidates the end date, so datedo is cleared and the
            // SchedulesFromCollector list is refreshed for the new key.
            if (e.PropertyName == "keyso" && document.NumTemplate == 12)
            {
                CurrentEntity.datedo = default(DateTime?);
                RaisePropertyChanged("SchedulesFromCollector");
            }
            if (document.NumTemplate == 11) //Результаты ППР
            {
                if (e.PropertyName == "seria")
                {
                    var inputSeria = CurrentEntity.seria;
                    string patternSeria = @"\D*";
                    string replacementSeria = "";
                    var rSeria = new Regex(patternSeria, RegexOptions.Singleline);
                    // The pattern matches every run of non-digit characters, so the replacement
                    // keeps digits only: "AB-12 34" becomes "1234".
                    var resSeria = rSeria.Replace(inputSeria, replacementSeria);
                    CurrentEntity.seria = resSeria;
                }
                if (e.PropertyName == "nomdocstr")
                {
                    var inputNomdoc = CurrentEntity.nomdocstr;
                    string patternNomdoc = @"\D*";
                    string replacementNomdoc = "";
                    var rNomdoc = new Regex(patternNomdoc, RegexOptions.Singleline);
                    var resNomdoc = rNomdoc.Replace(inputNomdoc, replacementNomdoc);
                    // nomdocstr is reduced to digits the same way as seria, again only on template
                    // 11.
                    CurrentEntity.nomdocstr = resNomdoc;
                }
            }
            if (e.PropertyName == "datedoc")
            {
                // Each default is applied only when the field is empty, so an end date the user
                // entered is not overwritten. datedo comes from CalcTermByDate using datedoc,
                // tipdoc (null becomes 0) and pr_task. dateot then takes datedoc only if an end
                // date now exists.
                CurrentEntity.datedo = CurrentEntity.datedo ?? documentsFacade.CalcTermByDate(CurrentEntity.datedoc, CurrentEntity.tipdoc.GetValueOrDefault(), pr_task, _docSrocRepos);
                CurrentEntity.dateot = CurrentEntity.dateot ?? (CurrentEntity.datedo.HasValue ? CurrentEntity.datedoc : default(DateTime?));
                switch (document.NumTemplate)
                {
                    case 35:
                        // On template 35 a new document date also reruns the region-dependent
                        // actions.
                        ActionsForRegionPp();
                        break;
                }
            }
            if (e.PropertyName == "dateot")
                CurrentEntity.datedo = documentsFacade.CalcTermByDate(CurrentEntity.dateot, CurrentEntity.tipdoc.GetValueOrDefault(), pr_task, _docSrocRepos);
            if (e.PropertyName == "datedo")
                CurrentEntity.dateot = CurrentEntity.dateot ?? (CurrentEntity.datedo.HasValue ? CurrentEntity.datedoc : default(DateTime?));

            /*Признак при перепроверке*/
            if (e.PropertyName == "pr_task" && document.NumTemplate == 17)
            {
                // On template 17, choosing pr_task 2 replaces vidana with the name_bellator of the
                // current user's Uvd record. If no record matches, vidana becomes an empty string
                // rather than keeping its old text.
                if ((CurrentEntity.pr_task ?? 0) == 2)
                {
                    string vid_proverki = "";
                    var docUvd = _uvdRepos.Entities.FirstOrDefault(u => u.UidUvd == ProgramContext.CurrentUser.UidUvd);
                    if (docUvd != null) vid_proverki = docUvd.name_bellator;

                    CurrentEntity.vidana = vid_proverki;
                }
            }
            /*Вид //Просьба о предоставлении ЛС*/
            if (e.PropertyName == "osn_tipdoc" || e.PropertyName == "pr_task")
            {
                switch (document.NumTemplate)
                {
                    // For template 48, vidana is rebuilt from a fixed prefix, a verb phrase picked
                    // by pr_task, and the description of the osn_tipdoc entry in dictionary 7003,
                    // then upper-cased. It is rebuilt whenever either input changes. A pr_task
                    // other than 2, 3, 4, 5 or 8 adds no verb phrase, and a missing dictionary
                    // entry adds no description.
                    case 48:
                        string tmpl = "Прошу Вас ";
                        string pp = "";
                        mgo_slov refdoc = null;
                        switch (CurrentEntity.pr_task ?? 0)
                        {
                            case 2:
                                pp = "выдать ";
                                break;
                            case 3:
                                pp = "продлить ";
                                break;
                            case 4:
                                pp = "внести изменения в ";
                                break;
                            case 5:
                                pp = "аннулировать ";
                                break;
                            case 8:
                                pp = "выдать дубликат ";
                                break;
                        }

                        refdoc =
                            MainDict.Entities.FirstOrDefault(
                                r => r.nomsl == 7003 && r.valsl == CurrentEntity.osn_tipdoc);
                        // Example: pr_task 3 with a matching entry gives the prefix, then the
                        // phrase for 3, then the entry's rdesc, all in upper case.
                        tmpl += pp + (refdoc != null ? refdoc.rdesc : "");
                        CurrentEntity.vidana = tmpl.ToUpper();
                        break;
                }
            }
            if (e.PropertyName == "StatusPp" && document.NumTemplate == 35)
            {
                ActionsForRegionPp();
            }
            if (e.PropertyName == "vidana_code")
            {
                // On templates 35 and 1 the region code picks vidana from the region dictionary's
                // CommissionPp. An unknown code sets vidana to null.
                if (document.NumTemplate == 35 || document.NumTemplate == 1)
                {
                    var item = _context.mgo_slovkodregion.FirstOrDefault(u => u.kodregion == CurrentEntity.vidana_code);
                    CurrentEntity.vidana = item?.CommissionPp;
                    // Only template 35 then reruns the region actions, after vidana has been
                    // updated.
                    if (document.NumTemplate == 35)
                        ActionsForRegionPp();
                }
            }

            //логика услуг
            if (e.PropertyName == "chodservice3" || e.PropertyName == "chodservice7")
            {
                // The check runs only on template 8 outside the Fasad program type, and only when
                // at least one of the two services is switched on.
                if (document.NumTemplate == 8)
                {
                    if (ProgramContext.ProgramType != ProgramTypes.Fasad)
                    {
                        if ((CurrentEntity.chodservice3 == true) || (CurrentEntity.chodservice7 == true))
                        {
                            var organizationUl = _orgsRepos.Entities.FirstOrDefault(u => u.UidUl == CurrentEntity.ParentUid);
                            if (organizationUl != null)
                            {
                                // Both services are reset only when the organization is found and
                                // its proruzh is false. A missing organization, or a proruzh that
                                // is not false, leaves the user's choice unchanged.
                                if (organizationUl.proruzh == false)
                                {
                                    CurrentEntity.chodservice3 = false;
                                    CurrentEntity.chodservice7 = false;
                                    ((App)Application.Current).WndManager.ShowInfoMessage(
                                        "Для установки 3 и 7 услуги необходимо наличие оружия у предприятия.");
                                }
                            }
                        }
                    }
                }
            }

            // On template 70 each of the three inputs below clears osn_uidoc and refreshes
            // SlovSchedulesNou, because the available schedules depend on them.
            if (document.NumTemplate == 70)
            {
                if (e.PropertyName == "UidNou")
                {
                    CurrentEntity.osn_uidoc = default(Guid?);
                    RaisePropertyChanged("SlovSchedulesNou");
                }
                if (e.PropertyName == "osn_datedoc")
                {
                    CurrentEntity.osn_uidoc = default(Guid?);
                    // anul_datedoc is set six days after osn_datedoc. A null osn_datedoc counts as
                    // the minimum date, so the result is six days after that.
                    CurrentEntity.anul_datedoc = CurrentEntity.osn_datedoc.GetValueOrDefault().AddDays(6);
                    RaisePropertyChanged("SlovSchedulesNou");
                }
                if (e.PropertyName == "anul_datedoc")
                {
                    CurrentEntity.osn_uidoc = default(Guid?);
                    // anul_datedoc may be at most six days after osn_datedoc: with osn_datedoc on
                    // the 10th, the 18th is pulled back to the 16th and a warning is shown.
                    // Earlier dates are kept as entered.
                    if (CurrentEntity.anul_datedoc > CurrentEntity.osn_datedoc.GetValueOrDefault().AddDays(6))
                    {
                        CurrentEntity.anul_datedoc = CurrentEntity.osn_datedoc.GetValueOrDefault().AddDays(6);
                        ((App)Application.Current).WndManager.ShowWarningMessage("Максимальный период 1 неделя.");
                    }
                    RaisePropertyChanged("SlovSchedulesNou");
                }
            }
        }
    }
}

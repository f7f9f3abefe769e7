/*
 * Backs an editor for one or several mgo_kli employee records. It loads the employee's current
 * addresses, documents and scan files into separate bindable slots, lets the view replace or
 * reload each slot through commands, and writes everything back on save. SetCurrentEntity fills
 * the slots before subscribing their change handlers, so the per-slot "changed" flags reflect
 * edits made after loading. SaveCommandMethod validates each changed slot and stops at the first
 * failure with a warning. It then saves the employee, stamps ParentUid and ParentType on each slot
 * that passed and saves it, syncs scans, and runs EmployesFacade recalculations. The Slov* lists
 * run their query on every read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Win32;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Facade;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Domain.Services.Printing;
using ValmeVan.Presentation.Infrastructure;

namespace ValmeVan.Presentation.ViewModel.Editors
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>
    public class EditEmployeesViewModel : EditorBaseViewModel<mgo_kli>
    {
        /// <summary>
        /// Static, so every instance of this view model shares one service. Each constructor call
        /// overwrites it, and AddScanDocCommand uses whichever instance set it last.
        /// </summary>
        private static IScanDocTransformService _scanDocTransformService;

        /// <summary>
        /// Relaxes the required-field rule in CanExecuteSaveCommandMethod to surname and first name
        /// only.
        /// </summary>
        public bool IsPoliceDepartmentProgram { get { return ProgramContext.ProgramType == ProgramTypes.PoliceDepartment; } }
        /// <summary>
        /// Feeds the CanChangeDateot formula: in this program type a downloaded record locks the
        /// dateot field.
        /// </summary>
        public bool IsBellatorProgram { get { return ProgramContext.ProgramType == ProgramTypes.BellatorProgram; } }

        /// <summary>
        /// Used directly for dictionary tables, client and result lookups, scan rows and the final
        /// SaveChanges in SaveCommandMethod.
        /// </summary>
        private BellatorContext _context;
        /// <summary>
        /// Source for GetDocByKey, GetDocByKeyListType and the license lookup. It is also the store
        /// each validated document slot is written to on save, and it is passed to the "vidana"
        /// hint dialogs.
        /// </summary>
        private IDocumentsRepository _docRepos;
        private IDkDocumentsRepository _dkRepos;
        /// <summary>
        /// Loads the two address slots in GetAddrByKey and saves them in SaveCommandMethod.
        /// </summary>
        private IAddressesRepository _addrRepos;
        private IRegionsRepository _regionsRepository;
        /// <summary>
        /// Resolves police departments from a street, both directly and through the street hint
        /// dialog.
        /// </summary>
        private IStreetsRepository _streetsRepository;
        /// <summary>
        /// Passed to DocumentsFacade.CalcTermByDate so UdloDoc can derive datedo from its datedoc.
        /// </summary>
        private IDocSrokRepository _docSrocRepos;
        /// <summary>
        /// Supplies the kodkategorii values that SlovKodKat allows for an organization type.
        /// </summary>
        private ITipOrgRepository _tiporgRepos;
        private IUvdRepository _uvdRepos;
        /// <summary>
        /// Resolves the employee's organization for SlovKodKat and the other organization's short
        /// name in CheckDoppelgangerMethod.
        /// </summary>
        private IOrganizationsRepository _orgRepository;

        /// <summary>
        /// Returns the repository query itself, not a list, so each enumeration by the view goes
        /// back to the repository.
        /// </summary>
        public IQueryable<mgo_region> AllRegions { get { return _regionsRepository.Entities; } }

        /// <summary>
        /// Non-archived entries of dictionary 7057, unsorted, rebuilt as a new list on each read.
        /// </summary>
        public List<mgo_slov> SlovMedForma { get { return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7057).ToList(); } }
        public List<mgo_slov> SlovRegionCode
        {
            get
            {
                // Region codes other than "47", ordered by CommissionPp. The query runs when the
                // foreach below enumerates it.
                var gw = _context.mgo_slovkodregion.Where(w => w.kodregion != "47").OrderBy(o => o.CommissionPp);
                List<mgo_slov> ls = new List<mgo_slov>();
                // Each row is wrapped in an mgo_slov so the view binds it like the other
                // dictionaries. rdesc carries kodregion and rdescf carries CommissionPp.
                foreach (mgo_slovkodregion item in gw)
                {
                    ls.Add(new mgo_slov()
                    {
                        rdesc = item.kodregion,
                        rdescf = item.CommissionPp
                    });
                }
                return ls;
            }
        }
        /// <summary>
        /// Dictionary 7017 entries that are not archived.
        /// </summary>
        public List<mgo_slov> SlovTipTask { get { return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7017).ToList(); } }
        /// <summary>
        /// Same dictionary as SlovTipTask, narrowed to valsl 2 and 4.
        /// </summary>
        public List<mgo_slov> SlovTipTaskForVidIzm { get { return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7017 && (r.valsl == 2 || r.valsl == 4)).ToList(); } }
        /// <summary>
        /// Unlike most lists here this one has no arc filter, so archived entries of 7003 with
        /// valsl 11, 17 or 7 are included as well.
        /// </summary>
        public List<mgo_slov> SlovTipDocScan { get { return MainDict.Entities.Where(r => r.nomsl == 7003 && (r.valsl == 11 || r.valsl == 17 || r.valsl == 7)).ToList(); } }
        /// <summary>
        /// Offers valsl 24 and 35 of dictionary 7003, the same tipdoc pair that GetDocByKeyListType
        /// and ReturnAktPpCommand search for the VipiskaDoc slot.
        /// </summary>
        public List<mgo_slov> SlovTipDocVipAkt { get { return MainDict.Entities.Where(r => r.nomsl == 7003 && (r.valsl == 24 || r.valsl == 35)).ToList(); } }
        /// <summary>
        /// Sorted by rdesc before filtering. Where keeps that order, so the result stays
        /// alphabetical; the next three lists follow the same pattern.
        /// </summary>
        public List<mgo_slov> SlovStatus { get { return MainDict.Entities.OrderBy(s => s.rdesc).Where(r => r.arc == false && r.nomsl == 7035).ToList(); } }
        public List<mgo_slov> SlovDolg { get { return MainDict.Entities.OrderBy(s => s.rdesc).Where(r => r.arc == false && r.nomsl == 7016).ToList(); } }
        public List<mgo_slov> SlovSpecPodg { get { return MainDict.Entities.OrderBy(s => s.rdesc).Where(r => r.arc == false && r.nomsl == 7036).ToList(); } }
        public List<mgo_slov> SlovNation { get { return MainDict.Entities.OrderBy(s => s.rdesc).Where(r => r.arc == false && r.nomsl == 7010).ToList(); } }
        public List<mgo_slov> SlovKodKat
        {
            get
            {
                // CurrentEntity may not be set yet, so the key is taken null-safely. If no
                // organization row is found, the application's current organization is used
                // instead.
                var uidUl = CurrentEntity?.UidUl;
                var o = _orgRepository.Entities.FirstOrDefault(w => w.UidUl == uidUl) ?? ((App) Application.Current).CurrentOrganization;
                List<short> kodkat;
                // With no organization, or an organization type of 3 or 4, every category code in
                // the tiporg table is allowed. Otherwise only codes listed for that exact tiporg
                // are allowed.
                if (o == null || o.tiporg == 3 || o.tiporg == 4)
                {
                    kodkat = _tiporgRepos.Entities.Select(s => s.kodkategorii).ToList();
                } else
                {
                    kodkat = _tiporgRepos.Entities.Where(w => w.tiporg == o.tiporg).Select(s => s.kodkategorii).ToList();
                }
                // kodkat is already an in-memory list, so Contains turns into a membership test in
                // the dictionary query for 7034.
                return MainDict.Entities.Where(r => r.arc == false && kodkat.Contains(r.valsl) && r.nomsl == 7034).ToList();
            }
        }
        public List<mgo_slov> SlovVidPP
        {
            get
            {
                // Only these three valsl values of dictionary 7013 are offered.
                var vals = new short[] { 1, 2, 6 };
                return MainDict.Entities.OrderBy(s => s.rdesc).Where(r => r.arc == false && r.nomsl == 7013 && vals.Contains(r.valsl)).ToList();
            }
        }
        public List<mgo_slov> SlovResult
        {
            get
            {
                // Only results 1, 2 and 3 of dictionary 7033 are offered, in stored order with no
                // sorting.
                var vals = new short[] { 1, 2, 3 };
                return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7033 && vals.Contains(r.valsl)).ToList();
            }
        }
        public List<mgo_slov> SlovTipSP { get { return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7049).ToList(); } }
        /// <summary>
        /// Sorted by rdescf rather than rdesc, unlike the other sorted lists.
        /// </summary>
        public List<mgo_slov> SlovTipStop { get { return MainDict.Entities.OrderBy(s => s.rdescf).Where(r => r.arc == false && r.nomsl == 7023).ToList(); } }

        /// <summary>
        /// Set in SetCurrentEntity and again when the entity reports a "downloaded" change, using
        /// (IsNew or can_full) and (not Bellator or not downloaded).
        /// </summary>
        public const string CanChangeDateotPropertyName = "CanChangeDateot";
        private bool _canChangeDateot = false;
        public bool CanChangeDateot
        {
            get
            {
                return _canChangeDateot;
            }

            set
            {
                // Equal values return early, so bound controls get no redundant notification.
                // Every property setter in this class uses the same guard.
                if (_canChangeDateot == value)
                {
                    return;
                }

                var oldValue = _canChangeDateot;
                _canChangeDateot = value;
                RaisePropertyChanged(CanChangeDateotPropertyName);
            }
        }

        /// <summary>
        /// True only for a can_full user whose VipiskaDoc has pr_hand "1". SetCurrentEntity and
        /// UpdateDocType also require an empty ParentUid. CheckAktPpInProtocols sets pr_hand to
        /// null just before computing it, so there it ends false.
        /// </summary>
        public const string CanChangeAktPpPropertyName = "CanChangeAktPp";
        private bool _canChangeAktPp = false;
        public bool CanChangeAktPp
        {
            get
            {
                return _canChangeAktPp;
            }

            set
            {
                if (_canChangeAktPp == value)
                {
                    return;
                }

                var oldValue = _canChangeAktPp;
                _canChangeAktPp = value;
                RaisePropertyChanged(CanChangeAktPpPropertyName);
            }
        }

        /// <summary>
        /// Set only by SetCurrentEntity: true when the loaded VipiskaDoc has StatusPp "1", false
        /// for any other status.
        /// </summary>
        public const string IsEnabledReshCkPropertyName = "IsEnabledReshCk";
        private bool _isEnabledReshCkt = false;
        public bool IsEnabledReshCk
        {
            get
            {
                return _isEnabledReshCkt;
            }

            set
            {
                if (_isEnabledReshCkt == value)
                {
                    return;
                }

                bool oldValue = _isEnabledReshCkt;
                _isEnabledReshCkt = value;
                RaisePropertyChanged(IsEnabledReshCkPropertyName);
            }
        }

        /// <summary>
        /// True when VipiskaDoc.StatusPp is "2". SetCurrentEntity sets it on load and
        /// ActionsForRegionPp recomputes it whenever the status or region changes.
        /// </summary>
        public const string IsEnabledUlNameSovmPropertyName = "IsEnabledUlNameSovm";
        private bool _isEnabledUlNameSovm = false;
        public bool IsEnabledUlNameSovm
        {
            get
            {
                return _isEnabledUlNameSovm;
            }

            set
            {
                if (_isEnabledUlNameSovm == value)
                {
                    return;
                }

                bool oldValue = _isEnabledUlNameSovm;
                _isEnabledUlNameSovm = value;
                RaisePropertyChanged(IsEnabledUlNameSovmPropertyName);
            }
        }

        /// <summary>
        /// True when SetCurrentEntity receives an empty selection. It gates the new-record defaults
        /// and the duplicate-person question in SaveCommandMethod.
        /// </summary>
        public const string IsCreationPropertyName = "IsCreation";
        private bool _isCreation = true;
        public bool IsCreation
        {
            get
            {
                return _isCreation;
            }

            set
            {
                if (_isCreation == value)
                {
                    return;
                }

                var oldValue = _isCreation;
                _isCreation = value;
                RaisePropertyChanged(IsCreationPropertyName);
            }
        }

        /// <summary>
        /// Holds the employee's tipdoc 11 document. The placeholder is replaced by
        /// SetCurrentEntity, and later by AddNewDocCommand or ReturnOldDocCommand through
        /// UpdateDocType.
        /// </summary>
        public const string PassportDocPropertyName = "PassportDoc";
        private mgo_doc _passportDoc = new mgo_doc();
        public mgo_doc PassportDoc
        {
            get
            {
                return _passportDoc;
            }

            set
            {
                if (_passportDoc == value)
                {
                    return;
                }

                var oldValue = _passportDoc;
                _passportDoc = value;
                RaisePropertyChanged(PassportDocPropertyName);
            }
        }

        /// <summary>
        /// Holds the tipdoc 68 document. While the employee is new, edits to its datedoc and
        /// nomdocstr are copied into the employee's dateot and dateot_doc.
        /// </summary>
        public const string PriemDocPropertyName = "PriemDoc";
        private mgo_doc _priemDoc = new mgo_doc();
        public mgo_doc PriemDoc
        {
            get
            {
                return _priemDoc;
            }

            set
            {
                if (_priemDoc == value)
                {
                    return;
                }

                var oldValue = _priemDoc;
                _priemDoc = value;
                RaisePropertyChanged(PriemDocPropertyName);
            }
        }

        /// <summary>
        /// Holds the tipdoc 69 document. Its save block checks only number and date, with no facade
        /// rule after loading.
        /// </summary>
        public const string UvolenDocPropertyName = "UvolenDoc";
        private mgo_doc _uvolenDoc = new mgo_doc();
        public mgo_doc UvolenDoc
        {
            get
            {
                return _uvolenDoc;
            }

            set
            {
                if (_uvolenDoc == value)
                {
                    return;
                }

                var oldValue = _uvolenDoc;
                _uvolenDoc = value;
                RaisePropertyChanged(UvolenDocPropertyName);
            }
        }

        /// <summary>
        /// Holds the tipdoc 17 document. CreateLkoCommandMethod reads its seria, nomdocstr and
        /// doc_status to build the LkoDoc number.
        /// </summary>
        public const string UdloDocPropertyName = "UdloDoc";
        private mgo_doc _udloDoc = new mgo_doc();
        public mgo_doc UdloDoc
        {
            get
            {
                return _udloDoc;
            }

            set
            {
                if (_udloDoc == value)
                {
                    return;
                }

                var oldValue = _udloDoc;
                _udloDoc = value;
                RaisePropertyChanged(UdloDocPropertyName);
            }
        }

        /// <summary>
        /// Holds the tipdoc 40 document. It is validated on save only when its number, date or
        /// vidana is filled or its date is in the future.
        /// </summary>
        public const string DiplomDocPropertyName = "DiplomDoc";
        private mgo_doc _diplomDoc = new mgo_doc();
        public mgo_doc DiplomDoc
        {
            get
            {
                return _diplomDoc;
            }

            set
            {
                if (_diplomDoc == value)
                {
                    return;
                }

                var oldValue = _diplomDoc;
                _diplomDoc = value;
                RaisePropertyChanged(DiplomDocPropertyName);
            }
        }

        /// <summary>
        /// Holds the tipdoc 55 document. A loaded or replaced document with pr_task 1 is switched
        /// to pr_task 2 before its handler is attached.
        /// </summary>
        public const string SvidDocPropertyName = "SvidDoc";
        private mgo_doc _svidDoc = new mgo_doc();
        public mgo_doc SvidDoc
        {
            get
            {
                return _svidDoc;
            }

            set
            {
                if (_svidDoc == value)
                {
                    return;
                }

                var oldValue = _svidDoc;
                _svidDoc = value;
                RaisePropertyChanged(SvidDocPropertyName);
            }
        }

        /// <summary>
        /// Holds a tipdoc 24 or 35 document. CheckAktPpInProtocols can replace it with one filled
        /// from a test result, and its handler drives ActionsForRegionPp.
        /// </summary>
        public const string VipiskaDocPropertyName = "VipiskaDoc";
        private mgo_doc _vipiskaDoc = new mgo_doc();
        public mgo_doc VipiskaDoc
        {
            get
            {
                return _vipiskaDoc;
            }

            set
            {
                if (_vipiskaDoc == value)
                {
                    return;
                }

                var oldValue = _vipiskaDoc;
                _vipiskaDoc = value;
                RaisePropertyChanged(VipiskaDocPropertyName);
            }
        }

        /// <summary>
        /// Holds the tipdoc 217 document. The UdloDoc save rule reads its doc_status and MedForma.
        /// </summary>
        public const string MedDocPropertyName = "MedDoc";
        private mgo_doc _medDoc = new mgo_doc();
        public mgo_doc MedDoc
        {
            get
            {
                return _medDoc;
            }

            set
            {
                if (_medDoc == value)
                {
                    return;
                }

                var oldValue = _medDoc;
                _medDoc = value;
                RaisePropertyChanged(MedDocPropertyName);
            }
        }
        
        /// <summary>
        /// Holds the tipdoc 14 document. A brand-new one is auto-filled by CreateLkoCommandMethod
        /// when UpdateDocType installs it.
        /// </summary>
        public const string LkoDocPropertyName = "LkoDoc";
        private mgo_doc _lkoDoc = new mgo_doc();
        public mgo_doc LkoDoc
        {
            get
            {
                return _lkoDoc;
            }

            set
            {
                if (_lkoDoc == value)
                {
                    return;
                }

                var oldValue = _lkoDoc;
                _lkoDoc = value;
                RaisePropertyChanged(LkoDocPropertyName);
            }
        }

        /// <summary>
        /// Holds the tipdoc 58 document, validated on save like the other number/date/vidana
        /// documents.
        /// </summary>
        public const string DaktDocPropertyName = "DaktDoc";
        private mgo_doc _daktDoc = new mgo_doc();
        public mgo_doc DaktDoc
        {
            get
            {
                return _daktDoc;
            }

            set
            {
                if (_daktDoc == value)
                {
                    return;
                }

                var oldValue = _daktDoc;
                _daktDoc = value;
                RaisePropertyChanged(DaktDocPropertyName);
            }
        }

        /// <summary>
        /// Holds the tipdoc 205 document. On save it is stored only if vidana is not blank; no
        /// other field is checked.
        /// </summary>
        public const string RabotaDocPropertyName = "RabotaDoc";
        private mgo_doc _rabotaDoc = new mgo_doc();
        public mgo_doc RabotaDoc
        {
            get
            {
                return _rabotaDoc;
            }

            set
            {
                if (_rabotaDoc == value)
                {
                    return;
                }

                var oldValue = _rabotaDoc;
                _rabotaDoc = value;
                RaisePropertyChanged(RabotaDocPropertyName);
            }
        }

        /// <summary>
        /// Holds the address with tip 8. Region fields are written by SelectAdresRojdRegionCommand
        /// through SetRegion.
        /// </summary>
        public const string AdresRojdPropertyName = "AdresRojd";
        private mgo_address _adresRojd = new mgo_address();
        public mgo_address AdresRojd
        {
            get
            {
                return _adresRojd;
            }

            set
            {
                if (_adresRojd == value)
                {
                    return;
                }

                var oldValue = _adresRojd;
                _adresRojd = value;
                RaisePropertyChanged(AdresRojdPropertyName);
            }
        }

        /// <summary>
        /// Holds the address with tip 5. SetRegion, the SelectedPoliceDept setter and the street
        /// hint all write into this instance.
        /// </summary>
        public const string AdresRegPropertyName = "AdresReg";
        private mgo_address _adresReg = new mgo_address();
        public mgo_address AdresReg
        {
            get
            {
                return _adresReg;
            }

            set
            {
                if (_adresReg == value)
                {
                    return;
                }

                var oldValue = _adresReg;
                _adresReg = value;
                RaisePropertyChanged(AdresRegPropertyName);
            }
        }

        /// <summary>
        /// Police departments for the registration street. Filled when the region code contains
        /// "Z001.Z045" or from the street hint, and set to null by SetRegion.
        /// </summary>
        public const string PoliceDepartmentsPropertyName = "PoliceDepartments";
        private List<mgo_slstrmom> _policeDepartments = new List<mgo_slstrmom>();
        public List<mgo_slstrmom> PoliceDepartments
        {
            get
            {
                return _policeDepartments;
            }

            set
            {
                if (_policeDepartments == value)
                {
                    return;
                }

                var oldValue = _policeDepartments;
                _policeDepartments = value;
                RaisePropertyChanged(PoliceDepartmentsPropertyName);
            }
        }

        /// <summary>
        /// Choosing a department rewrites the registration region fields. Clearing the choice trims
        /// an extended code back to its base.
        /// </summary>
        public const string SelectedPoliceDeptPropertyName = "SelectedPoliceDept";
        private mgo_slstrmom _selectedPoliceDept;
        public mgo_slstrmom SelectedPoliceDept
        {
            get
            {
                return _selectedPoliceDept;
            }

            set
            {
                if (_selectedPoliceDept == value)
                {
                    return;
                }

                var oldValue = _selectedPoliceDept;
                _selectedPoliceDept = value;

                // A department counts only when it has a DepName and a non-blank FullName; any
                // other value, including null, takes the else branch.
                if (_selectedPoliceDept != null && _selectedPoliceDept.DepName != null && !String.IsNullOrWhiteSpace(_selectedPoliceDept.FullName))
                {
                    AdresReg.na_cd_reg = _selectedPoliceDept.DepName.na_cd_reg;
                    // The region name is fixed and district and city are blanked, so the address
                    // follows the department's region code alone.
                    AdresReg.obl = "Г. МОСКВА";
                    AdresReg.ron = "";
                    AdresReg.gor = "";
                } else
                {
                    // Example: "Z001.Z045.X12" is longer than 9 characters, so it is cut to
                    // "Z001.Z045". A code of exactly 9 characters is left as it is.
                    if (AdresReg.na_cd_reg != null && AdresReg.na_cd_reg.Contains("Z001.Z045") && (AdresReg.na_cd_reg.Length > 9))
                    {
                        AdresReg.na_cd_reg = AdresReg.na_cd_reg.Substring(0, 9);
                    }                    
                }

                RaisePropertyChanged(SelectedPoliceDeptPropertyName);
            }
        }

        /// <summary>
        /// True only while AdresRojd has an empty ParentUid. SaveCommandMethod assigns ParentUid
        /// when it stores the address.
        /// </summary>
        public const string CanChangeAdresRojdPropertyName = "CanChangeAdresRojd";
        private bool _canChangeAdresRojd = false;
        public bool CanChangeAdresRojd
        {
            get
            {
                return _canChangeAdresRojd;
            }

            set
            {
                if (_canChangeAdresRojd == value)
                {
                    return;
                }

                var oldValue = _canChangeAdresRojd;
                _canChangeAdresRojd = value;
                RaisePropertyChanged(CanChangeAdresRojdPropertyName);
            }
        }

        /// <summary>
        /// True only while AdresReg has an empty ParentUid, recomputed whenever the slot is loaded
        /// or replaced.
        /// </summary>
        public const string CanChangeAdresRegPropertyName = "CanChangeAdresReg";
        private bool _canChangeAdresReg = false;
        public bool CanChangeAdresReg
        {
            get
            {
                return _canChangeAdresReg;
            }

            set
            {
                if (_canChangeAdresReg == value)
                {
                    return;
                }

                var oldValue = _canChangeAdresReg;
                _canChangeAdresReg = value;
                RaisePropertyChanged(CanChangeAdresRegPropertyName);
            }
        }

        /// <summary>
        /// Editing rights for PassportDoc: true while its ParentUid is Guid.Empty, which holds for
        /// documents built by GetDocByKey or GetNewDocByType.
        /// </summary>
        public const string CanChangePassportDocPropertyName = "CanChangePassportDoc";
        private bool _canChangePassportDoc = false;
        public bool CanChangePassportDoc
        {
            get
            {
                return _canChangePassportDoc;
            }

            set
            {
                if (_canChangePassportDoc == value)
                {
                    return;
                }

                var oldValue = _canChangePassportDoc;
                _canChangePassportDoc = value;
                RaisePropertyChanged(CanChangePassportDocPropertyName);
            }
        }

        /// <summary>
        /// Same rule for PriemDoc, recomputed in SetCurrentEntity and UpdateDocType case 68.
        /// </summary>
        public const string CanChangePriemDocPropertyName = "CanChangePriemDoc";
        private bool _canChangePriemDoc = false;
        public bool CanChangePriemDoc
        {
            get
            {
                return _canChangePriemDoc;
            }

            set
            {
                if (_canChangePriemDoc == value)
                {
                    return;
                }

                var oldValue = _canChangePriemDoc;
                _canChangePriemDoc = value;
                RaisePropertyChanged(CanChangePriemDocPropertyName);
            }
        }

        /// <summary>
        /// Same rule for UvolenDoc, recomputed in SetCurrentEntity and UpdateDocType case 69.
        /// </summary>
        public const string CanChangeUvolenDocPropertyName = "CanChangeUvolenDoc";
        private bool _canChangeUvolenDoc = false;
        public bool CanChangeUvolenDoc
        {
            get
            {
                return _canChangeUvolenDoc;
            }

            set
            {
                if (_canChangeUvolenDoc == value)
                {
                    return;
                }

                var oldValue = _canChangeUvolenDoc;
                _canChangeUvolenDoc = value;
                RaisePropertyChanged(CanChangeUvolenDocPropertyName);
            }
        }

        /// <summary>
        /// Same rule for UdloDoc, recomputed in SetCurrentEntity and UpdateDocType case 17.
        /// </summary>
        public const string CanChangeUdloDocPropertyName = "CanChangeUdloDoc";
        private bool _canChangeUdloDoc = false;
        public bool CanChangeUdloDoc
        {
            get
            {
                return _canChangeUdloDoc;
            }

            set
            {
                if (_canChangeUdloDoc == value)
                {
                    return;
                }

                var oldValue = _canChangeUdloDoc;
                _canChangeUdloDoc = value;
                RaisePropertyChanged(CanChangeUdloDocPropertyName);
            }
        }

        /// <summary>
        /// Same rule for DiplomDoc, recomputed in SetCurrentEntity and UpdateDocType case 40.
        /// </summary>
        public const string CanChangeDiplomDocPropertyName = "CanChangeDiplomDoc";
        private bool _canChangeDiplomDoc = false;
        public bool CanChangeDiplomDoc
        {
            get
            {
                return _canChangeDiplomDoc;
            }

            set
            {
                if (_canChangeDiplomDoc == value)
                {
                    return;
                }

                var oldValue = _canChangeDiplomDoc;
                _canChangeDiplomDoc = value;
                RaisePropertyChanged(CanChangeDiplomDocPropertyName);
            }
        }

        /// <summary>
        /// Same rule for SvidDoc, recomputed in SetCurrentEntity and UpdateDocType case 55.
        /// </summary>
        public const string CanChangeSvidDocPropertyName = "CanChangeSvidDoc";
        private bool _canChangeSvidDoc = false;
        public bool CanChangeSvidDoc
        {
            get
            {
                return _canChangeSvidDoc;
            }

            set
            {
                if (_canChangeSvidDoc == value)
                {
                    return;
                }

                var oldValue = _canChangeSvidDoc;
                _canChangeSvidDoc = value;
                RaisePropertyChanged(CanChangeSvidDocPropertyName);
            }
        }

        /// <summary>
        /// Same rule for VipiskaDoc. CanChangeAktPp adds the user and pr_hand conditions on top of
        /// it.
        /// </summary>
        public const string CanChangeVipiskaDocPropertyName = "CanChangeVipiskaDoc";
        private bool _canChangeVipiskaDoc = false;
        public bool CanChangeVipiskaDoc
        {
            get
            {
                return _canChangeVipiskaDoc;
            }

            set
            {
                if (_canChangeVipiskaDoc == value)
                {
                    return;
                }

                var oldValue = _canChangeVipiskaDoc;
                _canChangeVipiskaDoc = value;
                RaisePropertyChanged(CanChangeVipiskaDocPropertyName);
            }
        }

        /// <summary>
        /// Same rule for MedDoc, recomputed in SetCurrentEntity and UpdateDocType case 217.
        /// </summary>
        public const string CanChangeMedDocPropertyName = "CanChangeMedDoc";
        private bool _canChangeMedDoc = false;
        public bool CanChangeMedDoc
        {
            get
            {
                return _canChangeMedDoc;
            }

            set
            {
                if (_canChangeMedDoc == value)
                {
                    return;
                }

                var oldValue = _canChangeMedDoc;
                _canChangeMedDoc = value;
                RaisePropertyChanged(CanChangeMedDocPropertyName);
            }
        }

        /// <summary>
        /// Same rule for LkoDoc, recomputed in SetCurrentEntity and UpdateDocType case 14.
        /// </summary>
        public const string CanChangeLkoDocPropertyName = "CanChangeLkoDoc";
        private bool _canChangeLkoDoc = false;
        public bool CanChangeLkoDoc
        {
            get
            {
                return _canChangeLkoDoc;
            }

            set
            {
                if (_canChangeLkoDoc == value)
                {
                    return;
                }

                var oldValue = _canChangeLkoDoc;
                _canChangeLkoDoc = value;
                RaisePropertyChanged(CanChangeLkoDocPropertyName);
            }
        }

        /// <summary>
        /// Same rule for DaktDoc, recomputed in SetCurrentEntity and UpdateDocType case 58.
        /// </summary>
        public const string CanChangeDaktDocPropertyName = "CanChangeDaktDoc";
        private bool _canChangeDaktDoc = false;
        public bool CanChangeDaktDoc
        {
            get
            {
                return _canChangeDaktDoc;
            }

            set
            {
                if (_canChangeDaktDoc == value)
                {
                    return;
                }

                var oldValue = _canChangeDaktDoc;
                _canChangeDaktDoc = value;
                RaisePropertyChanged(CanChangeDaktDocPropertyName);
            }
        }

        /// <summary>
        /// Same rule for RabotaDoc, recomputed in SetCurrentEntity and UpdateDocType case 205.
        /// </summary>
        public const string CanChangeRabotaDocPropertyName = "CanChangeRabotaDoc";
        private bool _canChangeRabotaDoc = false;
        public bool CanChangeRabotaDoc
        {
            get
            {
                return _canChangeRabotaDoc;
            }

            set
            {
                if (_canChangeRabotaDoc == value)
                {
                    return;
                }

                var oldValue = _canChangeRabotaDoc;
                _canChangeRabotaDoc = value;
                RaisePropertyChanged(CanChangeRabotaDocPropertyName);
            }
        }

        /// <summary>
        /// Scan document type picked in the view. AddScanDocCommand can run only when this is above
        /// zero and copies it onto each new scan.
        /// </summary>
        public const string DocTypePropertyName = "DocType";
        private short _docType = 0;
        public short DocType
        {
            get
            {
                return _docType;
            }

            set
            {
                if (_docType == value)
                {
                    return;
                }

                var oldValue = _docType;
                _docType = value;
                RaisePropertyChanged(DocTypePropertyName);
            }
        }

        /// <summary>
        /// Working copy of the employee's scans. Adds and deletes stay in memory until
        /// SaveCommandMethod reconciles this collection with the mgo_docscans table.
        /// </summary>
        public const string ItemsScansPropertyName = "ItemsScans";
        private ObservableCollection<mgo_docscans> _itemsScans = new ObservableCollection<mgo_docscans>();
        public ObservableCollection<mgo_docscans> ItemsScans
        {
            get
            {
                return _itemsScans;
            }

            set
            {
                if (_itemsScans == value)
                {
                    return;
                }

                var oldValue = _itemsScans;
                _itemsScans = value;
                RaisePropertyChanged(ItemsScansPropertyName);
            }
        }

        /// <summary>
        /// Opens a file picker and appends a scan; disabled while DocType is 0 or below.
        /// </summary>
        public RelayCommand AddScanDocCommand { get; private set; }

        /// <summary>
        /// Removes a scan from ItemsScans by UidScan. The table row is deleted only on save.
        /// </summary>
        public RelayCommand<Guid> DeleteScanDocCommand { get; private set; }

        public RelayCommand EnableDateOtCommand { get; private set; }

        public RelayCommand CreateLkoCommand { get; private set; }

        /// <summary>
        /// Runs CheckDoppelgangerMethod in info-only mode: it never blocks anything and only shows
        /// a message.
        /// </summary>
        public RelayCommand CheckDoppelganger { get; private set; }

        public RelayCommand CheckAktPpInProtocolsCommand { get; private set; }
        public RelayCommand ReturnAktPpCommand { get; private set; }

        /// <summary>
        /// Takes a document type as a string, builds a fresh document of that type and installs it
        /// through UpdateDocType.
        /// </summary>
        public RelayCommand<string> AddNewDocCommand { get; private set; }

        /// <summary>
        /// Takes a document type as a string and reloads the stored document of that type,
        /// replacing whatever the slot held.
        /// </summary>
        public RelayCommand<string> ReturnOldDocCommand { get; private set; }

        public RelayCommand<string> SelectAdresRojdRegionCommand { get; private set; }

        public RelayCommand<string> SelectAdresRegRegionCommand { get; private set; }

        public RelayCommand<string> AddNewAddrCommand { get; private set; }

        public RelayCommand<string> ReturnOldAddrCommand { get; private set; }

        /// <summary>
        /// The Show*VidanaHint commands take a key event. They open a hint only for F1, or when
        /// invoked with no argument.
        /// </summary>
        public RelayCommand<KeyEventArgs> ShowPassportVidanaHintCommand { get; private set; }

        public RelayCommand<KeyEventArgs> ShowUdloVidanaHintCommand { get; private set; }

        public RelayCommand<KeyEventArgs> ShowDiplomaVidanaHintCommand { get; private set; }

        public RelayCommand<KeyEventArgs> ShowSvidOsnVidanaHintCommand { get; private set; }

        public RelayCommand<KeyEventArgs> ShowVipiskaVidanaHintCommand { get; private set; }

        public RelayCommand<KeyEventArgs> ShowMedVidanaHintCommand { get; private set; }

        public RelayCommand<KeyEventArgs> ShowDaktVidanaHintCommand { get; private set; }

        public RelayCommand<KeyEventArgs> ShowRabotaVidanaHintCommand { get; private set; }

        public RelayCommand<KeyEventArgs> ShowStreetHintCommand { get; private set; }


        /// <summary>
        /// Stores the repositories and services, then wires every command. No data is loaded here;
        /// SetCurrentEntity does that.
        /// </summary>
        public EditEmployeesViewModel(BellatorContext context,
            IEmployeesRepository repository, IDkDocumentsRepository dkRepos,
            IDocumentsRepository docRepos, IAddressesRepository addrRepos,
            IRegionsRepository regionsRepository, IStreetsRepository streetsRepository,
            ITipOrgRepository tiporgRepos, IDocSrokRepository docSrocRepos, IUvdRepository uvdRepos,
            IOrganizationsRepository orgRepository, IScanDocTransformService scanDocTransformService) : base(repository)
        {
            _context = context;
            _scanDocTransformService = scanDocTransformService;
            _docRepos = docRepos;
            _dkRepos = dkRepos;
            _addrRepos = addrRepos;
            _regionsRepository = regionsRepository;
            _streetsRepository = streetsRepository;
            _tiporgRepos = tiporgRepos;
            _docSrocRepos = docSrocRepos;
            _uvdRepos = uvdRepos;
            _orgRepository = orgRepository;

            var ad = new Action(() => { });
            CreateLkoCommand = new RelayCommand(ad);

            // Called without the question flag, so a found duplicate is only reported and the
            // result is discarded.
            var cd = new Action(() => CheckDoppelgangerMethod());
            CheckDoppelganger = new RelayCommand(cd);

            // Only shows an info message; it does not change CanChangeDateot or any field.
            var ff = new Action(() => ((App) System.Windows.Application.Current).WndManager.ShowInfoMessage("Заполнение (изменение) поля 'Дата приема' осуществляется через Приказ о приеме на работу."));
            EnableDateOtCommand = new RelayCommand(ff);

            // The region dialog result is passed to SetRegion, which ignores a null region, so the
            // address is left unchanged in that case.
            SelectAdresRojdRegionCommand = new RelayCommand<string>(s => {
                var ar = ((App)Application.Current).WndManager.ShowSelectRegionDialog(s);
                SetRegion(ar, AdresRojd);
            });

            SelectAdresRegRegionCommand = new RelayCommand<string>(s => {
                var ar = ((App)Application.Current).WndManager.ShowSelectRegionDialog(s);
                SetRegion(ar, AdresReg);
            });


            // Opens the document's "vidana" hint when the key is F1 or the command is invoked
            // without event args. Any other key does nothing.
            Action<KeyEventArgs, mgo_doc> showVidanaHint = (args, doc) =>
            {
                if (args != null && args.Key == Key.F1)
                {
                    EditDocumentsViewModel.ShowDocVidanaHint(doc, _docRepos);
                } else
                {
                    if (args == null)
                    {
                        EditDocumentsViewModel.ShowDocVidanaHint(doc, _docRepos);
                    }                    
                }
            };
            // Same key rule but opens the osn_vidana hint; only ShowSvidOsnVidanaHintCommand uses
            // it.
            Action<KeyEventArgs, mgo_doc> showOsnVidanaHint = (args, doc) =>
            {
                if (args != null && args.Key == Key.F1)
                {
                    EditDocumentsViewModel.ShowDocOsnVidanaHint(doc, _docRepos);
                } else
                {
                    if (args == null)
                    {
                        EditDocumentsViewModel.ShowDocOsnVidanaHint(doc, _docRepos);
                    }                    
                }
            };
            ShowPassportVidanaHintCommand = new RelayCommand<KeyEventArgs>(args => showVidanaHint(args, PassportDoc));

            ShowUdloVidanaHintCommand = new RelayCommand<KeyEventArgs>(args => showVidanaHint(args, UdloDoc));

            ShowDiplomaVidanaHintCommand = new RelayCommand<KeyEventArgs>(args => showVidanaHint(args, DiplomDoc));

            ShowSvidOsnVidanaHintCommand = new RelayCommand<KeyEventArgs>(args => showOsnVidanaHint(args, SvidDoc));

            ShowVipiskaVidanaHintCommand = new RelayCommand<KeyEventArgs>(args => showVidanaHint(args, VipiskaDoc));

            ShowMedVidanaHintCommand = new RelayCommand<KeyEventArgs>(args => showVidanaHint(args, MedDoc));

            ShowDaktVidanaHintCommand = new RelayCommand<KeyEventArgs>(args => showVidanaHint(args, DaktDoc));

            ShowRabotaVidanaHintCommand = new RelayCommand<KeyEventArgs>(args => showVidanaHint(args, RabotaDoc));

            // F1, or a call without args, opens the street hint; the chosen street then reloads
            // PoliceDepartments through the callback.
            ShowStreetHintCommand = new RelayCommand<KeyEventArgs>(args =>
            {
                if (args != null && (args.Key == Key.F1))
                {
                    EditAddressesViewModel.ShowStreetHint(AdresReg, _streetsRepository, str => PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(str));
                } else
                {
                    // Any other key except Return reloads departments from the typed street text,
                    // but only when that text is not blank. Return does nothing.
                    if (args != null && args.Key != Key.F1 && args.Key != Key.Return)
                    {
                        if (!String.IsNullOrWhiteSpace(AdresReg.street))
                        {
                            PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(null, AdresReg.street);
                        }
                    }
                    else if (args == null)
                    {
                        EditAddressesViewModel.ShowStreetHint(AdresReg, _streetsRepository, str => PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(str));
                    }
                }
            });
            CheckAktPpInProtocolsCommand = new RelayCommand(() => CheckAktPpInProtocols());
            // Reloads the stored tipdoc 24 or 35 document into VipiskaDoc and recomputes
            // CanChangeAktPp without the ParentUid condition.
            ReturnAktPpCommand = new RelayCommand(() =>
            {
                VipiskaDoc = GetDocByKeyListType(CurrentEntity.UidKli, new List<short?>() {24, 35});
                CanChangeAktPp = (ProgramContext.CurrentUser.can_full && VipiskaDoc.pr_hand == "1");
            });
            // A non-numeric argument is ignored. Types not handled by UpdateDocType produce a
            // document that is discarded.
            AddNewDocCommand = new RelayCommand<string>(docType =>
            {
                short newDocType;
                if (Int16.TryParse(docType, out newDocType))
                {
                    // Types 68 and 69 ask EmployesFacade first. A non-empty message is shown as a
                    // warning and the slot keeps its current document.
                    if (newDocType == 68 || newDocType == 69)
                    {
                        var message = InjectionKernelHelper.Get<EmployesFacade>().CheckForPriemUvolen(CurrentEntity.UidKli, newDocType);
                        if (!String.IsNullOrEmpty(message))
                        {
                            ((App) Application.Current).WndManager.ShowWarningMessage(message);
                            return;
                        }
                    }

                    // Type 14 is refused the same way when EmployesFacade.CheckForLko returns a
                    // message.
                    if (newDocType == 14)
                    {
                        string message = InjectionKernelHelper.Get<EmployesFacade>().CheckForLko(CurrentEntity.UidKli);
                        if (!String.IsNullOrEmpty(message))
                        {
                            ((App) Application.Current).WndManager.ShowWarningMessage(message);
                            return;
                        }
                    }

                    // The new document has an empty ParentUid, so UpdateDocType sets its CanChange
                    // flag to true.
                    mgo_doc doc = GetNewDocByType(newDocType);
                    UpdateDocType(newDocType, doc);
                }
            });
            // Reloads via GetDocByKey, which searches a single tipdoc. For the VipiskaDoc slot
            // this finds only type 24, unlike ReturnAktPpCommand.
            ReturnOldDocCommand = new RelayCommand<string>(docType =>
            {
                int oldDocType;
                if (Int32.TryParse(docType, out oldDocType))
                {
                    mgo_doc doc = GetDocByKey(CurrentEntity.UidKli, oldDocType);
                    UpdateDocType(oldDocType, doc);
                }
            });
            // Only address types 5 and 8 reach a slot in UpdateAddrType; other numbers build an
            // address that is dropped.
            AddNewAddrCommand = new RelayCommand<string>(addrType =>
            {
                int newAddrType;
                if (Int32.TryParse(addrType, out newAddrType))
                {
                    mgo_address addr = GetNewAddrByType(newAddrType);
                    UpdateAddrType(newAddrType, addr);
                }
            });
            // Reloads the stored address of the given tip for the current employee, or a fresh one
            // when none is stored.
            ReturnOldAddrCommand = new RelayCommand<string>(addrType =>
            {
                int oldAddrType;
                if (Int32.TryParse(addrType, out oldAddrType))
                {
                    mgo_address addr = GetAddrByKey(CurrentEntity.UidKli, oldAddrType);
                    UpdateAddrType(oldAddrType, addr);
                }
            });
            // A cancelled or closed dialog returns false or null, and nothing is added.
            AddScanDocCommand = new RelayCommand(() =>
            {
                var oFileDialog = new OpenFileDialog();
                oFileDialog.Filter = "Все поддерживаемые файлы (*.jpeg;*.jpg;*.png;*.pdf)|*.jpeg;*.jpg;*.png;*.pdf";
                var result = oFileDialog.ShowDialog();

                if (result == true)
                {
                    var fileName = oFileDialog.FileName;

                    var fileInfo = new FileInfo(fileName);
                    var parentUid = CurrentEntity.UidKli;
                    // The scan is tied to the employee's UidKli and parent type at the moment it
                    // is added, not when it is saved.
                    var parentType = AddrDocPrimParentTypesConverter.GetAddrDocPrimParentTypesByObj(CurrentEntity);
                    // The file content is produced by the shared scan transform service from the
                    // full path; the row exists only in ItemsScans until save.
                    ItemsScans.Add(new mgo_docscans()
                    {
                        UidScan = Guid.NewGuid(),
                        ParentUid = parentUid,
                        ParentType = parentType,
                        ProgType = (short)ProgramContext.ProgramType,
                        DateAdd = DateTime.Now,
                        FioAddEdit = ProgramContext.CurrentUser.GetFamIO(),
                        PrStatus = 1,
                        DateStatus = DateTime.Now,
                        LoginStatus = ProgramContext.CurrentUser.login,
                        FioStatus = ProgramContext.CurrentUser.GetFamIO(),
                        DocType = DocType,
                        FileName = fileInfo.Name,
                        FileExtension = fileInfo.Extension,
                        Content = _scanDocTransformService.PrepareGraphicDocument(fileName)
                    });
                }
            }, () => DocType > 0);

            // An unknown UidScan gives a null item; removing null from the collection leaves it
            // unchanged.
            DeleteScanDocCommand = new RelayCommand<Guid>((uidScan) =>
            {
                var scn = ItemsScans.FirstOrDefault(i => i.UidScan == uidScan);
                ItemsScans.Remove(scn);
            });
        }

        /// <summary>
        /// Installs an address in its slot by tip: 5 is registration and 8 is birth. The handler is
        /// attached after the assignment, so swapping the slot does not set its changed flag.
        /// </summary>
        private void UpdateAddrType(int addrType, mgo_address addr)
        {
            switch (addrType)
            {
                case 5:
                    AdresReg = addr;
                    AdresReg.PropertyChanged += AdresReg_PropertyChanged;
                    CanChangeAdresReg = AdresReg.ParentUid == Guid.Empty;
                    // For registration codes containing "Z001.Z045", the department list is
                    // reloaded from the stored street text.
                    if (AdresReg.na_cd_reg != null && AdresReg.na_cd_reg.Contains("Z001.Z045"))
                    {
                        PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(null, AdresReg.street);
                    }                        
                    break;
                case 8:
                    AdresRojd = addr;
                    AdresRojd.PropertyChanged += AdresRojd_PropertyChanged;
                    CanChangeAdresRojd = AdresRojd.ParentUid == Guid.Empty;
                    break;
            }
        }

        /// <summary>
        /// Installs a document in the slot that matches its type and recomputes that slot's
        /// CanChange flag. Handlers are attached after assignment, so installing a document does
        /// not mark the slot changed. Unmatched types leave all slots as they are.
        /// </summary>
        private void UpdateDocType(int docType, mgo_doc doc)
        {
            switch (docType)
            {
                case 11:
                    PassportDoc = doc;
                    PassportDoc.PropertyChanged += PassportDoc_PropertyChanged;
                    CanChangePassportDoc = PassportDoc.ParentUid == Guid.Empty;
                    break;
                case 17:
                    UdloDoc = doc;
                    UdloDoc.PropertyChanged += UdloDoc_PropertyChanged;
                    CanChangeUdloDoc = UdloDoc.ParentUid == Guid.Empty;
                    break;
                case 40:
                    DiplomDoc = doc;
                    DiplomDoc.PropertyChanged += DiplomDoc_PropertyChanged;
                    CanChangeDiplomDoc = DiplomDoc.ParentUid == Guid.Empty;
                    break;
                case 55:
                    SvidDoc = doc;
                    // pr_task 1 is promoted to 2 before the handler is attached, so the promotion
                    // alone does not set _svidChanged.
                    if (SvidDoc.pr_task == 1)
                    {
                        SvidDoc.pr_task = 2;
                    }                        
                    SvidDoc.PropertyChanged += SvidDoc_PropertyChanged;
                    CanChangeSvidDoc = SvidDoc.ParentUid == Guid.Empty;
                    break;
                case 24:
                    VipiskaDoc = doc;
                    VipiskaDoc.PropertyChanged += VipiskaDoc_PropertyChanged;
                    CanChangeVipiskaDoc = VipiskaDoc.ParentUid == Guid.Empty;
                    // Adds the full-rights and pr_hand "1" conditions to the usual empty ParentUid
                    // rule.
                    CanChangeAktPp = (ProgramContext.CurrentUser.can_full && VipiskaDoc.pr_hand == "1" && VipiskaDoc.ParentUid == Guid.Empty);
                    break;
                case 217:
                    MedDoc = doc;
                    MedDoc.PropertyChanged += MedDoc_PropertyChanged;
                    CanChangeMedDoc = MedDoc.ParentUid == Guid.Empty;
                    break;
                case 14:
                    LkoDoc = doc;
                    // A brand-new document is auto-filled before its handler is attached.
                    // CreateLkoCommandMethod therefore sets _lkoChanged itself so the filled
                    // values reach save.
                    if (LkoDoc.ParentUid == Guid.Empty)
                    {
                        CreateLkoCommandMethod(LkoDoc);
                    }                        
                    LkoDoc.PropertyChanged += LkoDoc_PropertyChanged;
                    CanChangeLkoDoc = LkoDoc.ParentUid == Guid.Empty;
                    break;
                case 58:
                    DaktDoc = doc;
                    DaktDoc.PropertyChanged += DaktDoc_PropertyChanged;
                    CanChangeDaktDoc = DaktDoc.ParentUid == Guid.Empty;
                    break;
                case 205:
                    RabotaDoc = doc;
                    RabotaDoc.PropertyChanged += RabotaDoc_PropertyChanged;
                    CanChangeRabotaDoc = RabotaDoc.ParentUid == Guid.Empty;
                    break;
                case 68:
                    PriemDoc = doc;
                    PriemDoc.PropertyChanged += PriemDoc_PropertyChanged;
                    CanChangePriemDoc = PriemDoc.ParentUid == Guid.Empty;
                    break;
                case 69:
                    UvolenDoc = doc;
                    UvolenDoc.PropertyChanged += UvolenDoc_PropertyChanged;
                    CanChangeUvolenDoc = UvolenDoc.ParentUid == Guid.Empty;
                    break;
            }
        }

        /// <summary>
        /// Searches loaded test results for a person with the same name and birthday and offers to
        /// fill VipiskaDoc from the newest one. It runs only when the selected organization's
        /// tiporg is not 2; a null selection also passes.
        /// </summary>
        private void CheckAktPpInProtocols()
        {
            if (ViewModelLocator.OrganizationsStatic.SelectedEntity?.tiporg != 2)
            {
                // Matches on f, i, o and birthday only, joins the results, and keeps the row with
                // the latest TestDate.
                var client = (from c in _context.mgo_clients
                              where c.f == CurrentEntity.f && c.i == CurrentEntity.i && c.o == CurrentEntity.o
                                    && c.birthday == CurrentEntity.birthday
                              join r in _context.mgo_results on c.UidClient equals r.UidClient
                              orderby r.TestDate descending
                              select new { cli = c, res = r }).FirstOrDefault();

                if (client != null)
                {
                    // A null date_rsla becomes DateTime.MinValue, so any result qualifies. A
                    // result not newer than date_rsla falls through to the info message.
                    if (client.res.TestDate > CurrentEntity.date_rsla.GetValueOrDefault())
                    {
                        // The protocol is found by the result's protocol_id. If no document
                        // matches, the method returns without any message.
                        var prot = _docRepos.Entities.FirstOrDefault(d => d.uidoc == client.res.protocol_id);
                        if (prot != null)
                        {
                            // The protocol type text comes from dictionary 7003 with valsl equal
                            // to the protocol's tipdoc. It is null when none matches.
                            var tipProtStr = _context.mgo_slov.FirstOrDefault(s => s.nomsl == 7003 && (int) s.valsl == (int?) prot.tipdoc)?.rdesc;
                            var protstr = $"{tipProtStr}: {prot.seria} № {prot.nomdocstr} от {prot.datedoc.GetValueOrDefault().ToShortDateString()} ({prot.vidana_code})";

                            if (((App) Application.Current).WndManager.ShowQuestionMessage(
                                $"По данному сотруднику найден{Environment.NewLine}Акт ПП № {client.res.TestNumber} от {client.res.TestDate.ToShortDateString()}{Environment.NewLine}{protstr}{Environment.NewLine}Заполнить поля Акта ПП этими данными?"))
                            {
                                // Named vidpp but stored in VipiskaDoc.result: a true totalResult
                                // gives 1, and false or null gives 2.
                                short vidpp = (short)(client.cli.totalResult == true ? 1 : 2);
                                short kodkat = 51;
                                // The lower-cased rank has a fixed word removed first. Then "r4",
                                // "r5" and "r6" map to 51, 52 and 53. Any other value containing
                                // "r" keeps the default 51, and a value with "k" is parsed after
                                // removing "k", e.g. "k3" gives 3.
                                var rank = client.res.RankResult.ToLower();
                                if (rank.Contains("газпром"))
                                {
                                    rank = rank.Replace("газпром", "");
                                }
                                if (rank.Contains("r"))
                                {
                                    switch(rank)
                                    {
                                        case "r4":
                                            kodkat = 51;
                                            break;
                                        case "r5":
                                            kodkat = 52;
                                            break;
                                        case "r6":
                                            kodkat = 53;
                                            break;
                                    }
                                }
                                else if (rank.Contains("k"))
                                {
                                    kodkat = Int16.Parse(rank.Replace("k", ""));
                                }
                                // keyso comes from NouCodeResult. Its first three characters are
                                // dropped to form the act number.
                                string keyso = client.res.NouCodeResult;
                                string num = client.res.TestNumber.ToString();
                                // Example: keyso "ABC123" and TestNumber 45 give nomdoc "123/45".
                                string nomdoc = String.Concat(keyso.Substring(3), "/", num);
                                VipiskaDoc = GetNewDocByType(24);
                                // pr_hand is cleared, so CanChangeAktPp computed below is false
                                // for this filled act.
                                VipiskaDoc.pr_hand = null;
                                VipiskaDoc.DateAdd = DateTime.Now;
                                VipiskaDoc.ProgType = (short) ProgramContext.ProgramType;
                                VipiskaDoc.inspector = ProgramContext.CurrentUser.login;
                                VipiskaDoc.doc_status = 1;
                                VipiskaDoc.pr_task = 0;
                                VipiskaDoc.tipdoc = 24;
                                VipiskaDoc.seria = "";
                                VipiskaDoc.nomdocstr = nomdoc;
                                VipiskaDoc.datedoc = client.res.TestDate;
                                VipiskaDoc.vidpp = (short?) client.res.VidPpResult;
                                VipiskaDoc.kodkat = kodkat;
                                VipiskaDoc.result = vidpp;
                                VipiskaDoc.vidana = prot.vidana;
                                VipiskaDoc.vidana_code = prot.vidana_code;
                                // The protocol's own id, series, number and date are copied into
                                // the osn and anul fields so the act keeps a reference to its
                                // source.
                                VipiskaDoc.osn_uidoc = prot.uidoc;
                                VipiskaDoc.keyso = keyso;
                                VipiskaDoc.anul_seria = prot.seria;
                                VipiskaDoc.anul_nomdocstr = prot.nomdocstr;
                                VipiskaDoc.anul_datedoc = prot.datedoc;
                                VipiskaDoc.prim = protstr;
                                // The handler is attached only after all fields are set, so those
                                // writes did not mark the slot. The next lines set the flags by
                                // hand.
                                VipiskaDoc.PropertyChanged += VipiskaDoc_PropertyChanged;
                                CanChangeAktPp = (ProgramContext.CurrentUser.can_full && VipiskaDoc.pr_hand == "1");                                
                                // Forces the act through validation and storage on the next save
                                // even though no user edit followed.
                                _vipiskaChanged = true;
                                return;
                            }
                        }
                        // Reached when a newer result exists but the protocol is missing or the
                        // user declines; no message is shown on this path.
                        return;
                    }
                }
                ((App)Application.Current).WndManager.ShowInfoMessage("Акта ПП в загруженных Протоколах (Ведомостях) не обнаружено.");
            }
        }

        /// <summary>
        /// The *Changed flags are set by the slot handlers and read by SaveCommandMethod to decide
        /// which slots to validate. SetCurrentEntity resets them all.
        /// </summary>
        private bool _passportChanged = false;
        private bool _priemChanged = false;
        private bool _uvolenChanged = false;
        private bool _udloChanged = false;
        private bool _diplomChanged = false;
        private bool _svidChanged = false;
        private bool _vipiskaChanged = false;
        private bool _medChanged = false;
        private bool _lkoChanged = false;
        private bool _daktChanged = false;
        private bool _rabotaChanged = false;
        private bool _adresrojdChanged = false;
        private bool _adresregChanged = false;
        /// <summary>
        /// The *OK flags are set only when a changed slot passes validation and decide which slots
        /// are stored. They also reset only in SetCurrentEntity, so a pass from an earlier save
        /// attempt stays set.
        /// </summary>
        private bool _passportOK = false;
        private bool _priemOK = false;
        private bool _uvolenOK = false;
        private bool _udloOK = false;
        private bool _diplomOK = false;
        private bool _svidOK = false;
        private bool _vipiskaOK = false;
        private bool _medOK = false;
        private bool _lkoOK = false;
        private bool _daktOK = false;
        private bool _rabotaOK = false;
        private bool _adresrojdOK = false;
        private bool _adresregOK = false;

        /// <summary>
        /// Looks for another non-deleted record (pr_status not 8) with the same surname, first
        /// name, patronymic and birthday. It returns false only when the question is asked and the
        /// user declines.
        /// </summary>
        private bool CheckDoppelgangerMethod(bool question = false)
        {
            bool res = true;
            // A match in the same organization is preferred; only without one is the search
            // widened to all organizations.
            var sameEmployee = Repository.Entities.FirstOrDefault(e => e.UidUl == CurrentEntity.UidUl && e.f == CurrentEntity.f
                   && e.i == CurrentEntity.i && e.o == CurrentEntity.o && e.birthday == CurrentEntity.birthday && e.pr_status != 8);
            if (sameEmployee == null)
            {
                sameEmployee = Repository.Entities.FirstOrDefault(e => e.f == CurrentEntity.f
                   && e.i == CurrentEntity.i && e.o == CurrentEntity.o && e.birthday == CurrentEntity.birthday && e.pr_status != 8);
            }
            if (sameEmployee != null)
            {
                var otherUl = _orgRepository.Entities.FirstOrDefault(u => u.UidUl == sameEmployee.UidUl);
                // If the other record's organization cannot be found, nothing is shown and the
                // method returns true.
                if (otherUl != null)
                {
                    if (question)
                    {
                        res = ((App)Application.Current).WndManager.ShowQuestionMessage("Сотрудник с такими ФИО и датой рождения уже есть в предприятии " + otherUl.namekrat + Environment.NewLine +
                            "Хотите продолжить?");
                    } else {
                        ((App)Application.Current).WndManager.ShowInfoMessage("Сотрудник с такими ФИО и датой рождения уже есть в предприятии " + otherUl.namekrat);
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Copies region code, domain, area and city from the chosen region into the address and
        /// clears om. A null region leaves everything untouched.
        /// </summary>
        private void SetRegion(mgo_region region, mgo_address addr)
        {
            if (region != null)
            {
                addr.na_cd_reg = region.na_cd;
                addr.obl = region.Domain;
                addr.ron = region.Area;
                addr.gor = region.City;
                addr.om = null;
                // A new region makes the old department list meaningless, so it is set to null.
                PoliceDepartments = null;
            }
        }

        /// <summary>
        /// Fills a new LkoDoc with today's date, a series from the user's region, a number built
        /// from the organization license and UdloDoc, and the issuing body name. The parameter
        /// shadows the LkoDoc property, so the passed instance is the one written.
        /// </summary>
        private void CreateLkoCommandMethod(mgo_doc LkoDoc)
        {
            if (LkoDoc != null)
            {
                string str = "";

                var keyOrg = ((App) Application.Current).CurrentOrganization != null 
                    ? ((App) Application.Current).CurrentOrganization.UidUl 
                    : Guid.Empty;
                // Uses the organization's latest tipdoc 8 document with doc_status 1. Without a
                // current organization the key is Guid.Empty.
                var ch = _docRepos.Entities.OrderByDescending(d => d.datedoc).FirstOrDefault(s => s.tipdoc == 8 
                    && s.doc_status == 1 && s.ParentUid == keyOrg);
                // Stops with a message when no such license exists or its LicNumErul is blank;
                // nothing is written to the document.
                if (ch == null || String.IsNullOrWhiteSpace(ch.LicNumErul))
                {
                    ((App)Application.Current).WndManager.ShowInfoMessage("Для создания ЛКО необходимо наличие Действующей лицензии ЮЛ (ЛЧОД) с заполненным полем 'Номер ЕРУЛ'.");
                    return;
                }
                str += ch.LicNumErul;

                // UdloDoc must have a number and doc_status 1, otherwise the method stops with a
                // message.
                if (String.IsNullOrWhiteSpace(UdloDoc.nomdocstr) || UdloDoc.doc_status != 1)
                {
                    ((App)Application.Current).WndManager.ShowInfoMessage("Для создания ЛКО необходимо наличие Действующего удостоверения охранника (УДЧО)");
                    return;
                }
                // An empty series becomes "-". Example: LicNumErul "L1", seria "" and nomdocstr
                // "777" give "L1-777". A null seria is not equal to "", so it adds nothing and the
                // result is "L1777".
                if (UdloDoc.seria == "")
                {
                    str += "-";
                }
                else
                {
                    str += UdloDoc.seria;
                }
                str += UdloDoc.nomdocstr;

                LkoDoc.datedoc = DateTime.Today;
                // The series is the kodokato of the mgo_slovkodregion row whose kodregion equals
                // the current Uvd region.
                var kodoked = _context.mgo_slovkodregion.FirstOrDefault(w => w.kodregion == ProgramContext.CurrentUvd.region).kodokato;
                LkoDoc.seria = kodoked;
                LkoDoc.nomdocstr = str;
                LkoDoc.vidana = ProgramContext.CurrentUvd.name_bellator;

                // Set by hand because, when called from UpdateDocType, the LkoDoc handler is not
                // yet attached.
                _lkoChanged = true;
            }
        }

        /// <summary>
        /// Stamps edit time, user login and user name on every change to an existing employee; new
        /// employees are left unstamped.
        /// </summary>
        private void CurrentEntity_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!IsNew)
            {
                CurrentEntity.DateEdit = DateTime.Now;
                CurrentEntity.inspector = ProgramContext.CurrentUser.login;
                CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();
            }

            // A dateot change on an existing record sets downloaded to true, which the next rule
            // then reacts to.
            if (e.PropertyName == "dateot" && !IsNew)
            {
                CurrentEntity.downloaded = true;
            }

            // If the entity reports the "downloaded" change, CanChangeDateot is recomputed, and in
            // the Bellator program a downloaded record becomes locked.
            if (e.PropertyName == "downloaded" && !IsNew)
            {
                CanChangeDateot = (IsNew || ProgramContext.CurrentUser.can_full) && (!IsBellatorProgram || (IsBellatorProgram && !CurrentEntity.downloaded));
            }
        }

        /// <summary>
        /// Marks the passport slot changed, stamps editor data, and strips non-digits from seria
        /// and nomdocstr when those fields change.
        /// </summary>
        private void PassportDoc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string strOld;
            string strNew;
            _passportChanged = true;
            PassportDoc.DateEdit = DateTime.Now;
            PassportDoc.inspector = ProgramContext.CurrentUser.login;
            if (e.PropertyName == "seria")
            {
                strOld = PassportDoc.seria;
                strNew = "";
                // \D* matches every run of non-digits and Replace removes them. Example: "45 06"
                // becomes "4506".
                Regex regex = new Regex(@"\D*", RegexOptions.Singleline);
                var stringformed = regex.Replace(strOld, strNew);
                PassportDoc.seria = stringformed;
            }
            if (e.PropertyName == "nomdocstr")
            {
                strOld = PassportDoc.nomdocstr;
                strNew = "";
                Regex regex = new Regex(@"\D*", RegexOptions.Singleline);
                var stringformed = regex.Replace(strOld, strNew);
                PassportDoc.nomdocstr = stringformed;
            }
        }

        /// <summary>
        /// Marks the slot changed and, when datedoc changes, fills datedo and dateot only if they
        /// are still empty.
        /// </summary>
        private void UdloDoc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _udloChanged = true;
            UdloDoc.DateEdit = DateTime.Now;
            UdloDoc.inspector = ProgramContext.CurrentUser.login;

            if (e.PropertyName == "datedoc")
            {
                var df = InjectionKernelHelper.Get<DocumentsFacade>();
                // datedo is computed by DocumentsFacade.CalcTermByDate for type 17 only when
                // empty, so a term the user already entered is kept.
                UdloDoc.datedo = UdloDoc.datedo ?? df.CalcTermByDate(UdloDoc.datedoc, 17, 0, _docSrocRepos);
                UdloDoc.dateot = UdloDoc.dateot ?? UdloDoc.datedoc;
            }
        }

        /// <summary>
        /// Marks the slot for validation on save and stamps edit time and user; there is no
        /// field-specific logic.
        /// </summary>
        private void DiplomDoc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _diplomChanged = true;
            DiplomDoc.DateEdit = DateTime.Now;
            DiplomDoc.inspector = ProgramContext.CurrentUser.login;
        }

        /// <summary>
        /// Marks the slot changed. For a new employee it also mirrors the order's date and number
        /// into the employee's dateot and dateot_doc.
        /// </summary>
        private void PriemDoc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _priemChanged = true;
            PriemDoc.DateEdit = DateTime.Now;
            PriemDoc.inspector = ProgramContext.CurrentUser.login;
            if (e.PropertyName == "datedoc" && IsNew)
            {
                CurrentEntity.dateot = PriemDoc.datedoc;
            }
            if (e.PropertyName == "nomdocstr" && IsNew)
            {
                CurrentEntity.dateot_doc = PriemDoc.nomdocstr;
            }
        }

        private void UvolenDoc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _uvolenChanged = true;
            UvolenDoc.DateEdit = DateTime.Now;
            UvolenDoc.inspector = ProgramContext.CurrentUser.login;
        }

        private void SvidDoc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _svidChanged = true;
            SvidDoc.DateEdit = DateTime.Now;
            SvidDoc.inspector = ProgramContext.CurrentUser.login;
        }

        /// <summary>
        /// Marks the act changed. A StatusPp change re-runs ActionsForRegionPp, and a region change
        /// also refreshes the commission name first.
        /// </summary>
        private void VipiskaDoc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _vipiskaChanged = true;
            VipiskaDoc.DateEdit = DateTime.Now;
            VipiskaDoc.inspector = ProgramContext.CurrentUser.login;
            if (e.PropertyName == "StatusPp")
            {
                ActionsForRegionPp();
            }
            if (e.PropertyName == "vidana_code")
            {
                // vidana becomes the CommissionPp of the matching region row, or null when the
                // code matches none.
                var ulnam = _context.mgo_slovkodregion.FirstOrDefault(u => u.kodregion == VipiskaDoc.vidana_code);
                VipiskaDoc.vidana = ulnam?.CommissionPp;
                ActionsForRegionPp();
            }
        }

        /// <summary>
        /// Resets prim, IsUvedomPp, anul_vidana and IsEnabledUlNameSovm, then derives them from
        /// StatusPp and the act's region.
        /// </summary>
        private void ActionsForRegionPp()
        {
            VipiskaDoc.prim = "";
            VipiskaDoc.IsUvedomPp = false;
            IsEnabledUlNameSovm = false;
            VipiskaDoc.anul_vidana = null;
            // Status "2" enables the organization field and writes a fixed note into prim.
            if (VipiskaDoc.StatusPp == "2")
            {
                IsEnabledUlNameSovm = true;
                VipiskaDoc.prim = "Как работник другой организации (совместитель)";
            } else
            {
                // An act from the user's own region gets StatusPp "0".
                if (VipiskaDoc.vidana_code == ProgramContext.CurrentUvd.region)
                {
                    VipiskaDoc.StatusPp = "0";
                } else
                {
                    if (VipiskaDoc.vidana_code != ProgramContext.CurrentUvd.region)
                    {
                        var dtNow = DateTime.Today;
                        var dtAkt = VipiskaDoc.datedoc.GetValueOrDefault();
                        // Example: an act dated three months ago gives a window starting fifteen
                        // months ago. An act dated two years ago gives a start of one year ago,
                        // later than the act date, so the window is empty and IsUvedomPp ends
                        // false.
                        var dtMin = dtAkt > dtNow.AddYears(-1) ? dtAkt.AddYears(-1) : dtNow.AddYears(-1);
                        // Candidate notices are the organization's tipdoc 7 documents for the
                        // act's region with doc_status 1, dated inside [dtMin, dtAkt).
                        var docs = _context.mgo_doc.Where(w => w.ParentUid == CurrentEntity.UidUl
                                      && w.tipdoc == 7 && w.vidana_code == VipiskaDoc.vidana_code
                                      && w.doc_status == 1 && w.datedoc >= dtMin && w.datedoc < dtAkt);
                        var dks = _context.mgo_dk.Where(w => w.UidKli == CurrentEntity.UidKli);
                        // A notice counts only if an mgo_dk row links this employee to it by
                        // uidoc.
                        var pps = from doc in docs
                                  join dk in dks on (Guid?) doc.uidoc equals dk.uidoc
                                  select new { Doc = doc, Dk = dk };
                        VipiskaDoc.IsUvedomPp = pps.Any();
                        if (!VipiskaDoc.IsUvedomPp)
                        {
                            VipiskaDoc.prim = "Нет Уведомления о ПП в комиссию другого региона";
                        }
                        // Another region's act always ends with StatusPp "1"; when no notice is
                        // found, prim also carries a fixed note.
                        VipiskaDoc.StatusPp = "1";
                        IsEnabledUlNameSovm = false;
                        VipiskaDoc.anul_vidana = null;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the slot changed and stamps editor data. MedDoc has no field rules in its handler.
        /// </summary>
        private void MedDoc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _medChanged = true;
            MedDoc.DateEdit = DateTime.Now;
            MedDoc.inspector = ProgramContext.CurrentUser.login;
        }

        /// <summary>
        /// Marks the slot changed and stamps editor data, including for the writes made by
        /// CreateLkoCommandMethod when the handler is already attached.
        /// </summary>
        private void LkoDoc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _lkoChanged = true;
            LkoDoc.DateEdit = DateTime.Now;
            LkoDoc.inspector = ProgramContext.CurrentUser.login;
        }

        /// <summary>
        /// Marks the slot changed and stamps editor data.
        /// </summary>
        private void DaktDoc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _daktChanged = true;
            DaktDoc.DateEdit = DateTime.Now;
            DaktDoc.inspector = ProgramContext.CurrentUser.login;
        }

        /// <summary>
        /// Marks the slot changed and stamps editor data; on save only vidana decides whether it is
        /// stored.
        /// </summary>
        private void RabotaDoc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _rabotaChanged = true;
            RabotaDoc.DateEdit = DateTime.Now;
            RabotaDoc.inspector = ProgramContext.CurrentUser.login;
        }

        /// <summary>
        /// Marks the birth address changed and stamps editor data.
        /// </summary>
        private void AdresRojd_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _adresrojdChanged = true;
            AdresRojd.DateEdit = DateTime.Now;
            AdresRojd.inspector = ProgramContext.CurrentUser.login;
        }

        /// <summary>
        /// Marks the registration address changed and stamps editor data.
        /// </summary>
        private void AdresReg_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _adresregChanged = true;
            AdresReg.DateEdit = DateTime.Now;
            AdresReg.inspector = ProgramContext.CurrentUser.login;
        }

        /// <summary>
        /// Save is allowed only when the base allows it. Multiple edit then needs at least one
        /// tracked change; otherwise the required fields depend on the program type.
        /// </summary>
        protected override bool CanExecuteSaveCommandMethod()
        {
            if (base.CanExecuteSaveCommandMethod())
            {
                if (IsMultipleEdit)
                {
                    return ChangedProperties.Count > 0;
                }

                if (IsPoliceDepartmentProgram)
                {
                    return !string.IsNullOrEmpty(CurrentEntity.f) && !string.IsNullOrEmpty(CurrentEntity.i);
                }

                // A nullable value's ToString() is empty when it has no value, so these checks
                // mean "is set". For a non-nullable value they are always true.
                return !string.IsNullOrEmpty(CurrentEntity.f) && !string.IsNullOrEmpty(CurrentEntity.i) && !string.IsNullOrEmpty(CurrentEntity.birthday.ToString()) &&
                    !string.IsNullOrEmpty(CurrentEntity.pr_pol) && !string.IsNullOrEmpty(CurrentEntity.dateot.ToString()) &&
                    !string.IsNullOrEmpty(CurrentEntity.dolg.ToString()) && !string.IsNullOrEmpty(CurrentEntity.pr_sp.ToString());
            }

            return false;
        }

        /// <summary>
        /// Loads the employee through the base, resets all flags, applies new-record defaults,
        /// fills every slot, and only then attaches slot handlers.
        /// </summary>
        public override void SetCurrentEntity(List<mgo_kli> selectedKeys, object parentVm)
        {
            base.SetCurrentEntity(selectedKeys, parentVm);

            // Attached right after the base loads the entity, before the defaults below are
            // assigned.
            CurrentEntity.PropertyChanged += CurrentEntity_PropertyChanged;

            // Clears the state left by the previous entity so nothing is validated or stored
            // unless edited again.
            _passportChanged = false;
            _priemChanged = false;
            _uvolenChanged = false;
            _udloChanged = false;
            _diplomChanged = false;
            _svidChanged = false;
            _vipiskaChanged = false;
            _medChanged = false;
            _lkoChanged = false;
            _daktChanged = false;
            _rabotaChanged = false;
            _adresrojdChanged = false;
            _adresregChanged = false;
            _passportOK = false;
            _priemOK = false;
            _uvolenOK = false;
            _udloOK = false;
            _diplomOK = false;
            _svidOK = false;
            _vipiskaOK = false;
            _medOK = false;
            _lkoOK = false;
            _daktOK = false;
            _rabotaOK = false;
            _adresrojdOK = false;
            _adresregOK = false;

            // An empty selection means a new employee: it inherits the selected organization and
            // gets creation stamps.
            IsCreation = selectedKeys.Count == 0;
            if (IsCreation)
            {
                if (ViewModelLocator.OrganizationsStatic.SelectedEntity != null)
                {
                    CurrentEntity.UidUl = ViewModelLocator.OrganizationsStatic.SelectedEntity.UidUl;
                }
                var now = DateTime.Now;
                CurrentEntity.DateAdd = now;
                CurrentEntity.ProgType = (short) ProgramContext.ProgramType;
                CurrentEntity.inspector = ProgramContext.CurrentUser.login;
                CurrentEntity.FioAddEdit = ProgramContext.CurrentUser.GetFamIO();

                // New records start with pr_status 2. SaveCommandMethod calls ChangeStatusToUsing
                // for records still in that status.
                CurrentEntity.pr_status = 2;

                // Default field values are applied only in EmployeeMode.
                if (Mode == EntitiesViewModelModes.EmployeeMode)
                {
                    CurrentEntity.pr_pol = "М";
                    CurrentEntity.dolg = 3;
                    CurrentEntity.pr_tipwork = "1";
                    CurrentEntity.nation = 99;
                    CurrentEntity.pr_sp = 11;
                    CurrentEntity.pr_oruzh = false;
                    CurrentEntity.kodkat = 0;
                    CurrentEntity.PrPersonalData = false;
                }
            }

            // Each slot gets either the stored item or a fresh default, and its CanChange flag
            // follows whether ParentUid is empty.
            AdresRojd = GetAddrByKey(CurrentEntity.UidKli, 8);
            CanChangeAdresRojd = AdresRojd.ParentUid == Guid.Empty;

            AdresReg = GetAddrByKey(CurrentEntity.UidKli, 5);
            CanChangeAdresReg = AdresReg.ParentUid == Guid.Empty;
            // Registration codes containing "Z001.Z045" preload the department list for the stored
            // street.
            if (AdresReg.na_cd_reg != null && AdresReg.na_cd_reg.Contains("Z001.Z045"))
            {
                PoliceDepartments = _streetsRepository.GetPoliceDepartmentsByStreet(null, AdresReg.street);
            }

            PassportDoc = GetDocByKey(CurrentEntity.UidKli, 11);
            CanChangePassportDoc = PassportDoc.ParentUid == Guid.Empty;

            UdloDoc = GetDocByKey(CurrentEntity.UidKli, 17);
            CanChangeUdloDoc = UdloDoc.ParentUid == Guid.Empty;

            DiplomDoc = GetDocByKey(CurrentEntity.UidKli, 40);
            CanChangeDiplomDoc = DiplomDoc.ParentUid == Guid.Empty;

            SvidDoc = GetDocByKey(CurrentEntity.UidKli, 55);
            CanChangeSvidDoc = SvidDoc.ParentUid == Guid.Empty;
            // Same pr_task promotion as UpdateDocType case 55, done before handlers are attached.
            if (SvidDoc.pr_task == 1)
            {
                SvidDoc.pr_task = 2;
            }                

            VipiskaDoc = GetDocByKeyListType(CurrentEntity.UidKli, new List<short?>() {24, 35});
            CanChangeVipiskaDoc = VipiskaDoc.ParentUid == Guid.Empty;
            CanChangeAktPp = (ProgramContext.CurrentUser.can_full && VipiskaDoc.pr_hand == "1" && VipiskaDoc.ParentUid == Guid.Empty);

            // StatusPp "1" enables IsEnabledReshCk, "2" enables IsEnabledUlNameSovm, and any other
            // value disables both.
            if (VipiskaDoc.StatusPp == "1")
            {
                IsEnabledReshCk = true;
                IsEnabledUlNameSovm = false;
            }
            else if (VipiskaDoc.StatusPp == "2")
            {
                IsEnabledReshCk = false;
                IsEnabledUlNameSovm = true;
            } else
            {
                IsEnabledReshCk = false;
                IsEnabledUlNameSovm = false;
            }

            MedDoc = GetDocByKey(CurrentEntity.UidKli, 217);
            CanChangeMedDoc = MedDoc.ParentUid == Guid.Empty;

            LkoDoc = GetDocByKey(CurrentEntity.UidKli, 14);
            CanChangeLkoDoc = LkoDoc.ParentUid == Guid.Empty;

            DaktDoc = GetDocByKey(CurrentEntity.UidKli, 58);
            CanChangeDaktDoc = DaktDoc.ParentUid == Guid.Empty;

            RabotaDoc = GetDocByKey(CurrentEntity.UidKli, 205);
            CanChangeRabotaDoc = RabotaDoc.ParentUid == Guid.Empty;

            PriemDoc = GetDocByKey(CurrentEntity.UidKli, 68);
            CanChangePriemDoc = PriemDoc.ParentUid == Guid.Empty;

            UvolenDoc = GetDocByKey(CurrentEntity.UidKli, 69);
            CanChangeUvolenDoc = UvolenDoc.ParentUid == Guid.Empty;

            // Example: an existing record, a can_full user, the Bellator program and downloaded
            // true give false.
            CanChangeDateot = (IsNew || ProgramContext.CurrentUser.can_full) && (!IsBellatorProgram || (IsBellatorProgram && !CurrentEntity.downloaded));

            // Scans are reloaded for the employee so the working copy matches the table.
            SetItemsScans(CurrentEntity.UidKli);

            // Handlers are attached last so the loading above does not mark any slot changed.
            if (AdresRojd != null)
                AdresRojd.PropertyChanged += AdresRojd_PropertyChanged;
            if (AdresReg != null)
                AdresReg.PropertyChanged += AdresReg_PropertyChanged;
            if (PassportDoc != null)
                PassportDoc.PropertyChanged += PassportDoc_PropertyChanged;
            if (PriemDoc != null)
                PriemDoc.PropertyChanged += PriemDoc_PropertyChanged;
            if (UvolenDoc != null)
                UvolenDoc.PropertyChanged += UvolenDoc_PropertyChanged;
            if (UdloDoc != null)
                UdloDoc.PropertyChanged += UdloDoc_PropertyChanged;
            if (DiplomDoc != null)
                DiplomDoc.PropertyChanged += DiplomDoc_PropertyChanged;
            if (SvidDoc != null)
                SvidDoc.PropertyChanged += SvidDoc_PropertyChanged;
            if (VipiskaDoc != null)
                VipiskaDoc.PropertyChanged += VipiskaDoc_PropertyChanged;
            if (MedDoc != null)
                MedDoc.PropertyChanged += MedDoc_PropertyChanged;
            if (LkoDoc != null)
                LkoDoc.PropertyChanged += LkoDoc_PropertyChanged;
            if (DaktDoc != null)
                DaktDoc.PropertyChanged += DaktDoc_PropertyChanged;
            if (RabotaDoc != null)
                RabotaDoc.PropertyChanged += RabotaDoc_PropertyChanged;

            // Called last, after defaults and slots are in place.
            StartTrackPropertiesChanges();
        }

        /// <summary>
        /// Replaces ItemsScans with a new collection of the employee's scan rows, so bindings
        /// receive a property change.
        /// </summary>
        public void SetItemsScans(Guid uidKli)
        {
            ItemsScans = new ObservableCollection<mgo_docscans>(
                    _context.mgo_docscans.Where(s => s.ParentUid == uidKli).ToList());
        }

        /// <summary>
        /// Returns the employee's document of one type, preferring doc_status 1 over 14 and the
        /// latest datedoc then osn_datedoc. Without a stored one it builds a new document with
        /// pr_task 1, doc_status 1 and pr_hand "1".
        /// </summary>
        protected mgo_doc GetDocByKey(Guid key, int docType)
        {
            var doc = _docRepos.Entities.OrderByDescending(d => new { d.datedoc, d.osn_datedoc })
                .FirstOrDefault(d => d.ParentUid == key && d.doc_status == 1 && d.tipdoc == docType) ??
                    _docRepos.Entities.OrderByDescending(d => new { d.datedoc, d.osn_datedoc })
                    .FirstOrDefault(d => d.ParentUid == key && d.doc_status == 14 && d.tipdoc == docType);

            if (doc == null)
            {
                doc = new mgo_doc
                {
                    DateAdd = DateTime.Now,
                    tipdoc = (short)docType,
                    pr_task = 1,
                    doc_status = 1,
                    ProgType = (short)ProgramContext.ProgramType,
                    pr_hand = "1"
                };
            }

            return doc;
        }

        /// <summary>
        /// Builds a new, unsaved document of the type. Only type 24 is pre-filled with the user's
        /// region, its commission, kodkat 51 and vidpp 2.
        /// </summary>
        protected mgo_doc GetNewDocByType(int docType)
        {
            var vidana_code = _context.mgo_slovkodregion.FirstOrDefault(u => u.kodregion == ProgramContext.CurrentUvd.region);
            var doc = new mgo_doc
            {
                DateAdd = DateTime.Now,
                tipdoc = (short)docType,
                pr_task = 1,
                doc_status = 1,
                ProgType = (short)ProgramContext.ProgramType,
                pr_hand = "1",
                vidana_code = docType == 24? ProgramContext.CurrentUvd.region : null,
                vidana = docType == 24? vidana_code?.CommissionPp : null,
                kodkat = docType == 24? (short?)51 : null,
                vidpp = docType == 24? (short?)2 : null
            };

            return doc;
        }

        /// <summary>
        /// Same search as GetDocByKey across several types. When nothing is stored, the fallback is
        /// always a type 24 document pre-filled like GetNewDocByType(24).
        /// </summary>
        protected mgo_doc GetDocByKeyListType(Guid key, List<short?> docTypes)
        {
            var vidana_code = _context.mgo_slovkodregion.FirstOrDefault(u => u.kodregion == ProgramContext.CurrentUvd.region);
            var doc = _docRepos.Entities.OrderByDescending(d => new { d.datedoc, d.osn_datedoc })
                .FirstOrDefault(d => d.ParentUid == key && d.doc_status == 1 && docTypes.Contains(d.tipdoc)) ??
                    _docRepos.Entities.OrderByDescending(d => new { d.datedoc, d.osn_datedoc })
                    .FirstOrDefault(d => d.ParentUid == key && d.doc_status == 14 && docTypes.Contains(d.tipdoc));

            if (doc == null)
            {
                doc = new mgo_doc
                {
                    DateAdd = DateTime.Now,
                    tipdoc = (short)24,
                    pr_task = 1,
                    doc_status = 1,
                    ProgType = (short)ProgramContext.ProgramType,
                    pr_hand = "1",
                    vidana_code = ProgramContext.CurrentUvd.region,
                    vidana = vidana_code?.CommissionPp,
                    kodkat = 51,
                    vidpp = 2
                };

            }

            return doc;
        }

        /// <summary>
        /// Prefers pr_status 1, then 3, each with the latest dateot. Otherwise it returns a new
        /// address dated today with pr_status 1.
        /// </summary>
        protected mgo_address GetAddrByKey(Guid key, int addrtype)
        {
            var addr = _addrRepos.Entities.OrderByDescending(a => a.dateot).FirstOrDefault(d => d.ParentUid == key && d.pr_status == 1 && d.tip == addrtype);
            if (addr == null)
            {
                addr = _addrRepos.Entities.OrderByDescending(a => a.dateot).FirstOrDefault(d => d.ParentUid == key && d.pr_status == 3 && d.tip == addrtype);
                if (addr == null)
                {
                    addr = new mgo_address
                    {
                        DateAdd = DateTime.Now,
                        dateot = DateTime.Today,
                        tip = (short)addrtype,
                        pr_status = 1,
                        ProgType = (short)ProgramContext.ProgramType
                    };
                }
            }

            return addr;
        }

        /// <summary>
        /// Always builds a new, unsaved address of the type, dated today with pr_status 1.
        /// </summary>
        protected mgo_address GetNewAddrByType(int addrtype)
        {
            var addr = new mgo_address
            {
                DateAdd = DateTime.Now,
                dateot = DateTime.Today,
                tip = (short)addrtype,
                pr_status = 1,
                ProgType = (short)ProgramContext.ProgramType
            };

            return addr;
        }

        /// <summary>
        /// Validates, saves the employee and the changed slots, syncs scans, commits, and then runs
        /// recalculations. Any failed check returns before anything is written.
        /// </summary>
        protected override void SaveCommandMethod()
        {
            // Multiple edit bypasses every slot check and goes straight to UpdateMultipleEntities.
            if (IsMultipleEdit)
            {
                UpdateMultipleEntities();
                return;
            }

            var now = DateTime.Today;

            // Rejects birthdays later than today minus 18 years; for example, a person who turns
            // 18 tomorrow is refused. A null birthday compares false and passes.
            if (CurrentEntity.birthday > now.AddYears(-18))
            {
                ((App) Application.Current).WndManager.ShowWarningMessage("Проверьте дату рождения. Сотруднику не может быть меньше 18 лет.");
                return;
            }

            // The duplicate check asks a question only for new employees; declining cancels the
            // save.
            if (IsCreation && !CheckDoppelgangerMethod(true))
            {
                return;
            }

            if (_passportChanged)
            {
                // A changed passport with every field blank and no future date is skipped, neither
                // validated nor stored. Otherwise the fields are checked in order and the first
                // missing one stops the save.
                if (!(String.IsNullOrWhiteSpace(PassportDoc.seria) && String.IsNullOrWhiteSpace(PassportDoc.nomdocstr) && String.IsNullOrWhiteSpace(PassportDoc.datedoc.ToString()) && String.IsNullOrEmpty(PassportDoc.vidana_code)
                    && String.IsNullOrWhiteSpace(PassportDoc.vidana)) || (PassportDoc.datedoc > now))
                {
                    if (PassportDoc.datedoc > now)
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Дата паспорта не может быть больше текущей.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(PassportDoc.seria))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Серия паспорта.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(PassportDoc.nomdocstr))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Номер паспорта.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(PassportDoc.datedoc.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Дата выдачи паспорта.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(PassportDoc.vidana))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Кем выдан паспорт.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(PassportDoc.vidana_code))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Код подразделения (паспорт).");
                        return;
                    }
                    _passportOK = true;
                }
            }

            if (_udloChanged)
            {
                // A changed UdloDoc with number, dates and vidana all blank is skipped; otherwise
                // every field is required.
                if (!(String.IsNullOrWhiteSpace(UdloDoc.nomdocstr) && String.IsNullOrWhiteSpace(UdloDoc.datedoc.ToString()) && String.IsNullOrWhiteSpace(UdloDoc.datedo.ToString())
                    && String.IsNullOrWhiteSpace(UdloDoc.vidana)))
                {
                    if (String.IsNullOrWhiteSpace(UdloDoc.nomdocstr))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Номер УДЧО.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(UdloDoc.datedoc.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Дата выдачи УДЧО.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(UdloDoc.datedo.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Срок УДЧО.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(UdloDoc.vidana))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Кем выдано УДЧО.");
                        return;
                    }
                    // Unless pr_task is 1, a valid MedDoc with doc_status 1 and MedForma 3 must
                    // exist.
                    if (((UdloDoc.pr_task != 1)) && (MedDoc == null || (MedDoc.doc_status != 1 || MedDoc.MedForma != 3)))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Для сохранения УДЧО с действием кроме 'Уведомление' необходима медсправка формы 002-ЧО/у.");
                        return;
                    }
                    _udloOK = true;
                }
            }

            if (_diplomChanged)
            {
                // Same skip-if-blank rule. A future date forces entry into the block so the date
                // warning fires.
                if (!(String.IsNullOrWhiteSpace(DiplomDoc.nomdocstr) && String.IsNullOrWhiteSpace(DiplomDoc.datedoc.ToString()) && String.IsNullOrWhiteSpace(DiplomDoc.vidana))
                    || (DiplomDoc.datedoc > now))
                {
                    if (DiplomDoc.datedoc > now)
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Дата диплома не может быть больше текущей.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(DiplomDoc.nomdocstr))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Номер диплома.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(DiplomDoc.datedoc.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Дата выдачи диплома.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(DiplomDoc.vidana))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Кем выдан диплом.");
                        return;
                    }
                    _diplomOK = true;
                }
            }

            if (_priemChanged)
            {
                // After number and date, EmployesFacade.CheckForPriemUvolen can still refuse the
                // order with its own message.
                if (!(String.IsNullOrWhiteSpace(PriemDoc.nomdocstr) && String.IsNullOrWhiteSpace(PriemDoc.datedoc.ToString())) || (PriemDoc.datedoc > now))
                {
                    if (PriemDoc.datedoc > now)
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Дата приказа о приеме не может быть больше текущей.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(PriemDoc.nomdocstr))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Номер приказа о приеме.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(PriemDoc.datedoc.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Дата приказа о приеме.");
                        return;
                    }
                    var employesFacade = InjectionKernelHelper.Get<EmployesFacade>();
                    var message = employesFacade.CheckForPriemUvolen(CurrentEntity.UidKli, PriemDoc.tipdoc.Value);
                    if (!String.IsNullOrEmpty(message))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage(message);
                        return;
                    }
                    _priemOK = true;
                }
            }

            if (_uvolenChanged)
            {
                // Same pattern as the order above, without the facade check.
                if (!(String.IsNullOrWhiteSpace(UvolenDoc.nomdocstr) && String.IsNullOrWhiteSpace(UvolenDoc.datedoc.ToString())) || UvolenDoc.datedoc > now)
                {
                    if (UvolenDoc.datedoc > now)
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Дата приказа об увольнении не может быть больше текущей.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(UvolenDoc.nomdocstr))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Номер приказа об увольнении.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(UvolenDoc.datedoc.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Дата приказа об увольнении.");
                        return;
                    }
                    _uvolenOK = true;
                }
            }

            if (_svidChanged)
            {
                // Skipped only when all listed fields are blank; otherwise series, number, kodkat,
                // pr_task, protocol date and osn_vidana are all required.
                if (!(String.IsNullOrWhiteSpace(SvidDoc.seria) && String.IsNullOrWhiteSpace(SvidDoc.nomdocstr) && String.IsNullOrWhiteSpace(SvidDoc.kodkat.ToString())
                    && String.IsNullOrWhiteSpace(SvidDoc.pr_task.ToString()) && String.IsNullOrWhiteSpace(SvidDoc.osn_datedoc.ToString()) && String.IsNullOrWhiteSpace(SvidDoc.osn_vidana))
                    || (SvidDoc.datedoc > now))
                {
                    if (SvidDoc.datedoc > now)
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Дата Свидетельства о квалификации не может быть больше текущей.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(SvidDoc.seria))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Серия свидетельства.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(SvidDoc.nomdocstr))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Номер свидетельства.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(SvidDoc.kodkat.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Разряд в свидетельстве.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(SvidDoc.pr_task.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Действие в свидетельстве.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(SvidDoc.osn_datedoc.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Дата протокола в свидетельстве.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(SvidDoc.osn_vidana))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Комиссия в свидетельстве.");
                        return;
                    }
                    _svidOK = true;
                }
            }

            if (_vipiskaChanged)
            {
                // The act is skipped only when all its fields are blank, all codes are zero or
                // unset, StatusPp is not "2" and not "1" without a notice. So a status "1" act
                // lacking a notice is always checked.
                if (!(String.IsNullOrWhiteSpace(VipiskaDoc.seria) && String.IsNullOrWhiteSpace(VipiskaDoc.nomdocstr) && String.IsNullOrWhiteSpace(VipiskaDoc.datedoc.ToString()) && String.IsNullOrWhiteSpace(VipiskaDoc.vidana)
                    && !(VipiskaDoc.kodkat > 0) && !(VipiskaDoc.vidpp > 0) && !(VipiskaDoc.result > 0)
                    && VipiskaDoc.StatusPp != "2" && (!(VipiskaDoc.StatusPp == "1" && !VipiskaDoc.IsUvedomPp))) || (VipiskaDoc.datedoc > now))
                {
                    if (VipiskaDoc.datedoc > now)
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Дата в Акте ПП не может быть больше текущей.");
                        return;
                    }
                    // The series is required only for tipdoc 35.
                    if (String.IsNullOrWhiteSpace(VipiskaDoc.seria) && VipiskaDoc.tipdoc == 35)
                    {
                        ((App) Application.Current).WndManager.ShowWarningMessage("Не заполнено поле \"Серия\" в Выписке из протокола.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(VipiskaDoc.nomdocstr))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле \"Номер\" в Акте ПП (выписке из протокола).");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(VipiskaDoc.datedoc.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле \"Дата\" в Акте ПП (выписке из протокола).");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(VipiskaDoc.vidana_code))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле \"Регион\" в Акте ПП (выписке из протокола).");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(VipiskaDoc.vidana))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле \"Комиссия\" в Акте ПП (выписке из протокола).");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(VipiskaDoc.kodkat.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле \"Категория\" в Акте ПП (выписке из протокола).");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(VipiskaDoc.vidpp.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле \"Вид проверки\" в Акте ПП (выписке из протокола).");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(VipiskaDoc.result.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле \"Результат\" в Акте ПП (выписке из протокола).");
                        return;
                    }
                    if (VipiskaDoc.StatusPp == "2" && string.IsNullOrEmpty(VipiskaDoc.anul_vidana))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле \"Организация (совместительство)\" в Акте ПП.");
                        return;
                    }
                    // A missing notice blocks the save only when the current organization's tiporg
                    // is 107.
                    if (VipiskaDoc.StatusPp == "1" && !VipiskaDoc.IsUvedomPp 
                        && ((App)System.Windows.Application.Current).CurrentOrganization != null)
                    {
                        var ok = (((App)System.Windows.Application.Current).CurrentOrganization.tiporg == 107);
                        if (ok)
                        {
                            ((App)Application.Current).WndManager.ShowWarningMessage("Акт ПП: нет Уведомления о ПП в комиссию выбранного региона.");
                            return;
                        }
                    }
                    // EmployesFacade.CheckForAddAktPp gets the final say on the category.
                    var message = InjectionKernelHelper.Get<EmployesFacade>().CheckForAddAktPp(CurrentEntity.UidKli, VipiskaDoc.kodkat);
                    if (!String.IsNullOrEmpty(message))
                    {
                        ((App) System.Windows.Application.Current).WndManager.ShowWarningMessage(message);
                        return;
                    }
                    _vipiskaOK = true;
                }
            }

            if (_medChanged)
            {
                // Same skip-if-blank rule as the other documents, with number, date and vidana
                // required.
                if (!(string.IsNullOrWhiteSpace(MedDoc.nomdocstr) && string.IsNullOrWhiteSpace(MedDoc.datedoc.ToString()) && string.IsNullOrWhiteSpace(MedDoc.vidana))
                    || (MedDoc.datedoc > now))
                {
                    if (MedDoc.datedoc > now)
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Дата Медсправки не может быть больше текущей.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(MedDoc.nomdocstr))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Номер Медсправки.");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(MedDoc.datedoc.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Дата в Медсправке.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(MedDoc.vidana))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Кем выдана Медсправка.");
                        return;
                    }
                    _medOK = true;
                }
            }

            if (_lkoChanged)
            {
                // Same rule for LkoDoc. An auto-filled LKO already has all three fields, so it
                // normally passes.
                if (!(string.IsNullOrWhiteSpace(LkoDoc.nomdocstr) && string.IsNullOrWhiteSpace(LkoDoc.datedoc.ToString()) && string.IsNullOrWhiteSpace(LkoDoc.vidana))
                    || (LkoDoc.datedoc > now))
                {
                    if (LkoDoc.datedoc > now)
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Дата в ЛКО не может быть больше текущей.");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(LkoDoc.nomdocstr))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Номер ЛКО.");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(LkoDoc.datedoc.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Дата в ЛКО.");
                        return;
                    }
                    if (string.IsNullOrWhiteSpace(LkoDoc.vidana))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Кем выдана ЛКО.");
                        return;
                    }
                    _lkoOK = true;
                }
            }

            if (_daktChanged)
            {
                // Same rule for DaktDoc, with number, date and vidana required.
                if (!(string.IsNullOrWhiteSpace(DaktDoc.nomdocstr) && string.IsNullOrWhiteSpace(DaktDoc.datedoc.ToString()) && string.IsNullOrWhiteSpace(DaktDoc.vidana))
                    || (DaktDoc.datedoc > now))
                {
                    if (DaktDoc.datedoc > now)
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Дата ДАКТИЛОСКОПИИ не может быть больше текущей.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(DaktDoc.nomdocstr))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Номер Справки о прохождении ДАКТИЛОСКОПИИ.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(DaktDoc.datedoc.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Дата Справки о прохождении ДАКТИЛОСКОПИИ.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(DaktDoc.vidana))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Кем выдана Справка о прохождении ДАКТИЛОСКОПИИ.");
                        return;
                    }
                    _daktOK = true;
                }
            }

            if (_rabotaChanged)
            {
                // A blank vidana is not a warning; the document is simply not stored.
                if (!String.IsNullOrWhiteSpace(RabotaDoc.vidana))
                {
                    _rabotaOK = true;
                }
            }

            if (_adresrojdChanged)
            {
                // Checked only when a region code or domain is present, and then both are
                // required.
                if ((!String.IsNullOrWhiteSpace(AdresRojd.na_cd_reg) || !String.IsNullOrWhiteSpace(AdresRojd.obl)))
                {
                    if (String.IsNullOrWhiteSpace(AdresRojd.na_cd_reg))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Регион в Месте рождения.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(AdresRojd.obl))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Область в Месте рождения.");
                        return;
                    }
                    _adresrojdOK = true;
                }
            }

            if (_adresregChanged)
            {
                // A new address defaults dateot to today, so any changed registration address
                // enters this block and needs region and domain.
                if (!String.IsNullOrWhiteSpace(AdresReg.dateot.ToString()) || !String.IsNullOrWhiteSpace(AdresReg.na_cd_reg) || !String.IsNullOrWhiteSpace(AdresReg.obl) || (AdresReg.dateot > now))
                {
                    if (AdresReg.dateot > now)
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Дата регистрации в адресе не может быть больше текущей.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(AdresReg.dateot.ToString()))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Дата в Адресе регистрации.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(AdresReg.na_cd_reg))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Регион в Адресе регистрации.");
                        return;
                    }
                    if (String.IsNullOrWhiteSpace(AdresReg.obl))
                    {
                        ((App)Application.Current).WndManager.ShowWarningMessage("Не заполнено поле Область в Адресе регистрации.");
                        return;
                    }
                    _adresregOK = true;
                }
            }

            // The employee is saved first so it has a UidKli for the slots to point at.
            Repository.AddOrUpdateEntity(CurrentEntity);

            // Re-reading replaces CurrentEntity with the repository's copy, whose UidKli is used
            // below.
            CurrentEntity = Repository.GetEntityByEntity(CurrentEntity);

            var key = CurrentEntity.UidKli;

            // With an empty key no slot is stored, but scans and status are still processed.
            if (key != Guid.Empty)
            {
                var parentUid = key;
                var parentType = AddrDocPrimParentTypesConverter.GetAddrDocPrimParentTypesByObj(CurrentEntity);

                if (_adresrojdOK)
                {
                    AdresRojd.ParentUid = parentUid;
                    AdresRojd.ParentType = parentType;
                    // addr_full is rebuilt from the address parts before each save.
                    var result = AddressesFacade.GetFullAddrStr(AdresRojd);
                    AdresRojd.addr_full = result;
                    _addrRepos.AddOrUpdateEntity(AdresRojd);
                }

                if (_adresregOK)
                {
                    AdresReg.ParentUid = parentUid;
                    AdresReg.ParentType = parentType;
                    var result = AddressesFacade.GetFullAddrStr(AdresReg);
                    AdresReg.addr_full = result;
                    _addrRepos.AddOrUpdateEntity(AdresReg);
                }

                if (_passportOK)
                {
                    PassportDoc.ParentUid = parentUid;
                    PassportDoc.ParentType = parentType;
                    _docRepos.AddOrUpdateEntity(PassportDoc);
                }

                if (_udloOK)
                {
                    UdloDoc.ParentUid = parentUid;
                    UdloDoc.ParentType = parentType;
                    _docRepos.AddOrUpdateEntity(UdloDoc);
                }

                if (_diplomOK)
                {
                    DiplomDoc.ParentUid = parentUid;
                    DiplomDoc.ParentType = parentType;
                    _docRepos.AddOrUpdateEntity(DiplomDoc);
                }

                if (_svidOK)
                {
                    SvidDoc.ParentUid = parentUid;
                    SvidDoc.ParentType = parentType;
                    // datedoc is overwritten with the protocol date before storage.
                    SvidDoc.datedoc = SvidDoc.osn_datedoc;
                    _docRepos.AddOrUpdateEntity(SvidDoc);
                }

                if (_vipiskaOK)
                {
                    VipiskaDoc.ParentUid = parentUid;
                    VipiskaDoc.ParentType = parentType;
                    _docRepos.AddOrUpdateEntity(VipiskaDoc);
                }

                if (_medOK)
                {
                    MedDoc.ParentUid = parentUid;
                    MedDoc.ParentType = parentType;
                    _docRepos.AddOrUpdateEntity(MedDoc);
                }

                if (_lkoOK)
                {
                    LkoDoc.ParentUid = parentUid;
                    LkoDoc.ParentType = parentType;
                    _docRepos.AddOrUpdateEntity(LkoDoc);
                }

                if (_daktOK)
                {
                    DaktDoc.ParentUid = parentUid;
                    DaktDoc.ParentType = parentType;
                    _docRepos.AddOrUpdateEntity(DaktDoc);
                }

                if (_rabotaOK)
                {
                    RabotaDoc.ParentUid = parentUid;
                    RabotaDoc.ParentType = parentType;
                    _docRepos.AddOrUpdateEntity(RabotaDoc);
                }

                if (_priemOK)
                {
                    PriemDoc.ParentUid = parentUid;
                    PriemDoc.ParentType = parentType;
                    _docRepos.AddOrUpdateEntity(PriemDoc);
                }

                if (_uvolenOK)
                {
                    UvolenDoc.ParentUid = parentUid;
                    UvolenDoc.ParentType = parentType;
                    _docRepos.AddOrUpdateEntity(UvolenDoc);
                }
            }

            // Rows that are in the table but no longer in ItemsScans are removed, then every
            // remaining scan is added or updated by key.
            var entitiesToDelete = _context.mgo_docscans.Where(o => o.ParentUid == CurrentEntity.UidKli).ToList();
            foreach (var dbScan in entitiesToDelete)
            {
                if (ItemsScans.Select(d => d.UidScan).Contains(dbScan.UidScan) == false)
                {
                    _context.mgo_docscans.Remove(dbScan);
                }
            }

            foreach (var scn in ItemsScans)
            {
                _context.mgo_docscans.AddOrUpdate(scn);
            }

            // Commits the scan changes made through _context in one call.
            _context.SaveChanges();

            // A record still in status 2 is switched over through ChangeStatusToUsing.
            if (CurrentEntity.pr_status == 2)
            {
                ChangeStatusToUsing(new ObservableCollection<mgo_kli>() { CurrentEntity });
            }

            // Progress text from the facade is marshalled to the UI thread before it updates the
            // main window title.
            var refreshProgressAction = new Action<string>(log =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    ((App)Application.Current).WndManager.SetMainTitle(log);
                });
            });

            var empFacade = InjectionKernelHelper.Get<EmployesFacade>();
            List<mgo_kli> selKeys = new List<mgo_kli>() { CurrentEntity };
            // Both recalculations run for this single employee after the data is committed.
            empFacade.RecalcWithGunFlag(selKeys);
            empFacade.RecalcPeriodicCheckTerm(selKeys, refreshProgressAction);

            // The base save runs last, after all slot and scan writes.
            base.SaveCommandMethod();
        }
    }
}

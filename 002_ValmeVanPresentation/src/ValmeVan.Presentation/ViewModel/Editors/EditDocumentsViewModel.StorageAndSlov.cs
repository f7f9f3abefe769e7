/*
 * Holds the editor's bindable state for a document (mgo_doc): linked records, requisite rows,
 * weapon and dk collections, enable and visibility flags, commands, and the lookup lists that feed
 * its pick-lists. Most properties wrap backing fields declared in another part of the class. Their
 * setters raise change notification only when the assigned value differs, so bindings refresh once
 * per real change. The lookup lists are computed getters: each read runs a fresh query against a
 * repository or MainDict and returns a new List, filtered by a dictionary number (nomsl) and, for
 * most, by arc being false. Several lists are scoped to the organization held by the running App,
 * and SlovOsnTipDoc depends on CurrentEntity, so that state must be set before a binding reads
 * them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using ValmeVan.Domain.Entities;
using ValmeVan.Presentation.ViewModel.Dictionaries;
using ValmeVan.Domain.Repository;
using ValmeVan.Presentation.UtilitesCommon;
using ValmeVan.Presentation.ViewModel.Documents;
using ValmeVan.Presentation.ViewModel.Reports;
using ValmeVan.Presentation.ViewModel.Windows;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Documents;
using AutoMapper;


namespace ValmeVan.Presentation.ViewModel.Editors
{
    public partial class EditDocumentsViewModel : EditorBaseViewModel<mgo_doc>
    {
        #region Storage

        #region CanChangeAktPp

        /// <summary>
        /// Bindable flag backed by _canChangeAktPp. Like most setters here, it compares with ==
        /// first and returns early, so assigning the same value raises no PropertyChanged and
        /// causes no rebinding.
        /// </summary>
        public bool CanChangeAktPp
        {
            get { return _canChangeAktPp; }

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

        #endregion

        /// <summary>
        /// Builds the inspector pick-list on each read from _workRepos rows that have a login,
        /// sorted by f. Nothing is cached, so repository changes show up at the next read.
        /// </summary>
        public List<mgo_slov> SlovInspector
        {
            get
            {
                var entityes = from a in _workRepos.Entities
                          where a.login != null
                          orderby a.f
                          select a;

                var res = new List<mgo_slov>();

                foreach (var entity in entityes)
                {
                    // The login becomes the stored value (rdesc). The display text (rdescf) is f,
                    // i and o joined by single spaces; for f "A", i null and o "C" the text is "A
                    // C", since a null part concatenates as an empty string.
                    res.Add(new mgo_slov() { rdesc = entity.login, rdescf = entity.f + " " + entity.i + " " + entity.o });
                }

                return res;
            }
        }


        #region DkDocumentsPrikaz

        /// <summary>
        /// Linked mgo_dk record. Re-assigning a value that == reports as equal to the current one
        /// raises no notification.
        /// </summary>
        public mgo_dk DkDocumentsPrikaz
        {
            get { return _dkDoc; }

            set
            {
                if (_dkDoc == value)
                {
                    return;
                }

                var oldValue = _dkDoc;
                _dkDoc = value;

                RaisePropertyChanged(DkDocumentsPrikazPropertyName);
            }
        }

        #endregion

        #region DgDocumentsRsla

        public mgo_dg DgDocumentsRsla
        {
            get { return _dgDoc; }

            set
            {
                if (_dgDoc == value)
                {
                    return;
                }

                var oldValue = _dgDoc;
                _dgDoc = value;

                RaisePropertyChanged(DgDocumentsRslaPropertyName);
            }
        }

        #endregion

        #region DocProvUL

        public mgo_po DocProvUL
        {
            get { return _poDoc; }

            set
            {
                if (_poDoc == value)
                {
                    return;
                }

                var oldValue = _poDoc;
                _poDoc = value;

                RaisePropertyChanged(DocProvULPropertyName);
            }
        }

        #endregion

        #region DocRekvPrim

        /// <summary>
        /// This and the next four properties each hold a separate mgo_docrekv in its own field and
        /// notify under its own property name, so the view can bind each requisite row
        /// independently.
        /// </summary>
        public mgo_docrekv DocRekvPrim
        {
            get { return _rekvPrim; }

            set
            {
                if (_rekvPrim == value)
                {
                    return;
                }

                var oldValue = _rekvPrim;
                _rekvPrim = value;

                RaisePropertyChanged(DocRekvPrimPropertyName);
            }
        }

        #endregion

        #region DocRekvPunkt

        public mgo_docrekv DocRekvPunkt
        {
            get { return _rekvPunkt; }

            set
            {
                if (_rekvPunkt == value)
                {
                    return;
                }

                var oldValue = _rekvPunkt;
                _rekvPunkt = value;

                RaisePropertyChanged(DocRekvPunktPropertyName);
            }
        }

        #endregion

        #region DocRekvKuda

        public mgo_docrekv DocRekvKuda
        {
            get { return _rekvKuda; }

            set
            {
                if (_rekvKuda == value)
                {
                    return;
                }

                var oldValue = _rekvKuda;
                _rekvKuda = value;

                RaisePropertyChanged(DocRekvKudaPropertyName);
            }
        }

        #endregion

        #region DocRekvKomu

        public mgo_docrekv DocRekvKomu
        {
            get { return _rekvKomu; }

            set
            {
                if (_rekvKomu == value)
                {
                    return;
                }

                var oldValue = _rekvKomu;
                _rekvKomu = value;

                RaisePropertyChanged(DocRekvKomuPropertyName);
            }
        }

        #endregion

        #region DocRekvAdres

        public mgo_docrekv DocRekvAdres
        {
            get { return _rekvAdres; }

            set
            {
                if (_rekvAdres == value)
                {
                    return;
                }

                var oldValue = _rekvAdres;
                _rekvAdres = value;

                RaisePropertyChanged(DocRekvAdresPropertyName);
            }
        }

        #endregion

        #region OrName

        public string OrName
        {
            get { return _orName; }

            set
            {
                if (_orName == value)
                {
                    return;
                }

                var oldValue = _orName;
                _orName = value;

                RaisePropertyChanged(OrNamePropertyName);
            }
        }

        #endregion

        #region CodeGun

        /// <summary>
        /// Only code inside this class can assign it, and it raises no change notification, so a
        /// binding shows whatever value is present when the binding reads it.
        /// </summary>
        public Int32 CodeGun { get; private set; }

        #endregion

        #region ItemsGun

        /// <summary>
        /// Replacing the whole collection raises ItemsGunPropertyName. Adding or removing items
        /// inside the same ObservableCollection is reported by the collection itself, not by this
        /// setter.
        /// </summary>
        public ObservableCollection<mgo_lic_or> ItemsGun
        {
            get { return _items; }

            set
            {
                if (_items == value)
                {
                    return;
                }

                var oldValue = _items;
                _items = value;

                RaisePropertyChanged(ItemsGunPropertyName);
            }
        }

        #endregion

        #region ItemsDk

        public ObservableCollection<mgo_dk> ItemsDk
        {
            get { return _itemsDk; }

            set
            {
                if (_itemsDk == value)
                {
                    return;
                }

                var oldValue = _itemsDk;
                _itemsDk = value;

                RaisePropertyChanged(ItemsDkPropertyName);
            }
        }

        #endregion

        #region IsEnabledReshCk

        /// <summary>
        /// Enable flags for parts of the view; each notifies under its own name and only when its
        /// value changes.
        /// </summary>
        public bool IsEnabledReshCk
        {
            get { return _isEnabledReshCkt; }

            set
            {
                if (_isEnabledReshCkt == value)
                {
                    return;
                }

                var oldValue = _isEnabledReshCkt;
                _isEnabledReshCkt = value;

                RaisePropertyChanged(IsEnabledReshCkPropertyName);
            }
        }

        #endregion

        #region IsEnabledUlNameSovm

        public bool IsEnabledUlNameSovm
        {
            get { return _isEnabledUlNameSovm; }

            set
            {
                if (_isEnabledUlNameSovm == value)
                {
                    return;
                }

                var oldValue = _isEnabledUlNameSovm;
                _isEnabledUlNameSovm = value;

                RaisePropertyChanged(IsEnabledUlNameSovmPropertyName);
            }
        }

        #endregion

        #region IsVisibleMedForma

        /// <summary>
        /// Unlike the other setters, this one has no equality check and passes its name as a
        /// literal, so every assignment raises PropertyChanged, even with an unchanged value.
        /// </summary>
        public Visibility IsVisibleMedForma
        {
            get { return _isVisibleMedForma; }
            set
            {
                _isVisibleMedForma = value;
                RaisePropertyChanged("IsVisibleMedForma");
            }
        }

        #endregion

        #endregion

     
        /// <summary>
        /// The RelayCommand&lt;mgo_doc&gt; forms take a document as their parameter; the
        /// KeyEventArgs forms receive a key event as their parameter.
        /// </summary>
        public RelayCommand<mgo_doc> ShowVidanaHintCommand { get; private set; }
        public RelayCommand<KeyEventArgs> ShowVidanaHintF1Command { get; private set; }

        public RelayCommand<mgo_doc> ShowOsnVidanaHintCommand { get; private set; }
        public RelayCommand<KeyEventArgs> ShowOsnVidanaHintF1Command { get; private set; }


        #region SelectWeaponsUlCommand

        public RelayCommand<string> SelectWeaponsUlCommand { get; private set; }

        #endregion

        #region SelectGunCommand

        public RelayCommand<string> SelectGunCommand { get; private set; }

        #endregion

        #region AddGunCommand

        public RelayCommand AddGunCommand { get; private set; }

        #endregion

        #region DeleteGunCommand

        /// <summary>
        /// The delete commands take the Guid of the row to act on as their parameter;
        /// ShowScansKliCommand likewise takes a Guid.
        /// </summary>
        public RelayCommand<Guid> DeleteGunCommand { get; private set; }

        #endregion

        #region DeleteDkCommand
        public RelayCommand<Guid> DeleteDkCommand { get; private set; }
        #endregion

        #region CheckAktPpInProtocolsCommand
        public RelayCommand CheckAktPpInProtocolsCommand { get; private set; }
        #endregion

        #region SendZayPpToNouCommand
        public RelayCommand SendZayPpToNouCommand { get; private set; }
        #endregion

        #region ShowScansKliCommand
        public RelayCommand<Guid> ShowScansKliCommand { get; private set; }
       
        #endregion


        /// <summary>
        /// Reads _slovsoRepos on every access, keeping rows whose arc is not true and sorting them
        /// by namekrat. ToList materializes the query, so the binding gets a fixed snapshot.
        /// </summary>
        public List<mgo_slovso> SlovSO
        {
            get
            {
                var q = from a in _slovsoRepos.Entities
                        where a.arc != true
                        orderby a.namekrat
                        select a;

                return q.ToList();
                
            }
        }

        /// <summary>
        /// Each MainDict list selects one dictionary by its nomsl number and keeps only rows with
        /// arc false. A new list is built per read; for example, SlovDocStatus holds only rows with
        /// nomsl 7008.
        /// </summary>
        public List<mgo_slov> SlovDocStatus { get { return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7008).ToList(); } }
        public List<mgo_slov> SlovBookingStatus { get { return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7052).ToList(); } }
        public List<mgo_slov> SlovTipDoc { get { return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7003).ToList(); } }
        public List<mgo_slov> SlovReason { get { return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7032).ToList(); } }
        /// <summary>
        /// Offers the grounds for an application, chosen by the current document type. All of them
        /// come from dictionary 7003, the same one SlovTipDoc uses, are unarchived and are sorted
        /// by rdescf. Reading this property needs CurrentEntity to be set.
        /// </summary>
        public List<mgo_slov> SlovOsnTipDoc 
        { 
            get 
            {
                // Type 48 narrows the list to valsl 14, 15, 16 and 17.
                if (CurrentEntity.tipdoc == 48) // Заявление о выдаче пасп. одиночн. пистолета или револьвера

                    return MainDict.Entities.OrderBy(o => o.rdescf).Where(r => r.arc == false && r.nomsl == 7003 && (r.valsl == 16 || // Основанием о выдачи заявления о выдаче является Истечение срока службы пистолета или револьвера
                                                                                                                r.valsl == 17 || // Основанием о выдачи заявления о выдаче является Переход в другое помещение
                                                                                                                r.valsl == 14 || // Основанием о выдачи заявления о выдаче является Утрата
                                                                                                                r.valsl == 15)).ToList();  // Основанием о выдачи заявления о выдаче является Утеря


                // Type 47 narrows it to valsl 8, 18, 19, 39 and 117. Any other type gets the union
                // of both sets, nine values, so a document with tipdoc 10 sees every ground of
                // both kinds.
                if (CurrentEntity.tipdoc == 47)  // Заявление о выдаче пасп. ружья

                    return MainDict.Entities.OrderBy(o => o.rdescf).Where(r => r.arc == false && r.nomsl == 7003 && (r.valsl == 8 || // Основанием о выдачи заявления о выдаче является Переход в другое помещение
                                                                                                                r.valsl == 39 || // Основанием о выдачи заявления о выдаче является Утрата
                                                                                                                r.valsl == 18 || // Основанием о выдачи заявления о выдаче является Истечение срока продления паспорта
                                                                                                                r.valsl == 19 || // Основанием о выдачи заявления о выдаче является Истечение срока службы ружья
                                                                                                                r.valsl == 117)).ToList();  // Основанием о выдачи заявления о выдаче является Не введен в эксплуатацию в течении 3 месяцев

                // Остальные заявления (уничтожение и продление)
                return MainDict.Entities.OrderBy(o => o.rdescf).Where(r => r.arc == false && r.nomsl == 7003 && (r.valsl == 16 || // Основанием о выдачи заявления о выдаче является Истечение срока службы пистолета или револьвера
                                                                                                                r.valsl == 17 || // Основанием о выдачи заявления о выдаче является Переход в другое помещение
                                                                                                                r.valsl == 14 || // Основанием о выдачи заявления о выдаче является Утрата
                                                                                                                r.valsl == 15 || // Основанием о выдачи заявления о выдаче является Утеря
                                                                                                                r.valsl == 8 || // Основанием о выдачи заявления о выдаче является Переход в другое помещение
                                                                                                                r.valsl == 39 || // Основанием о выдачи заявления о выдаче является Утрата
                                                                                                                r.valsl == 18 || // Основанием о выдачи заявления о выдаче является Истечение срока продления паспорта
                                                                                                                r.valsl == 19 || // Основанием о выдачи заявления о выдаче является Истечение срока службы ружья
                                                                                                                r.valsl == 117)).ToList();  // Основанием о выдачи заявления о выдаче является Не введен в эксплуатацию в течении 3 месяцев

            }
        }
        public List<mgo_slov> SlovTipSP { get { return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7049).ToList(); } }
        public List<mgo_slov> SlovTipTask { get { return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7017).ToList(); } }
        /// <summary>
        /// Both task-type lists use dictionary 7017: this one keeps valsl 2 and 4, and the next one
        /// also keeps 3.
        /// </summary>
        public List<mgo_slov> SlovTipTaskForVidIzm { get { return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7017 && (r.valsl == 2 || r.valsl == 4)).ToList(); } }
        public List<mgo_slov> SlovTipTaskForVidProdIzm { get { return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7017 && (r.valsl == 2 || r.valsl == 3 || r.valsl == 4)).ToList(); } }


        /// <summary>
        /// Lists the weapons of the current organization: rows of _orRepos whose related mgo_kxo
        /// has the same UidUl as ((App)App.Current).CurrentOrganization, sorted by orname. Reading
        /// it requires that organization to be set.
        /// </summary>
        public List<mgo_slov> SlovWeaponsUl
        {
            get
            {
                var entityes = from a in _orRepos.Entities
                               where a.mgo_kxo.UidUl == ((App)App.Current).CurrentOrganization.UidUl
                               orderby a.orname
                               select a;

                var res = new List<mgo_slov>();

                foreach (var entity in entityes)
                {
                    // The stored value is UidKxoor as text, so a selection comes back as a string.
                    // The label joins orname, orseria, ornomer and gw_orug with spaces.
                    res.Add(new mgo_slov(){rdesc = entity.UidKxoor.ToString(), rdescf = entity.orname + " " + entity.orseria + " " + entity.ornomer + " " + entity.gw_orug});
                }

                return res;
            }
        }

        /// <summary>
        /// Lists the current organization's clients whose pr_status is 1 or 2, sorted by f, each
        /// keyed by UidKli as text.
        /// </summary>
        public List<mgo_slov> SlovKli
        {
            get
            {
                var entityes = from k in _kliRepos.Entities
                               where (k.UidUl == ((App)App.Current).CurrentOrganization.UidUl && (k.pr_status == 1 || k.pr_status == 2))
                               orderby k.f
                               select k;

                var res = new List<mgo_slov>();
                foreach (var k in entityes)
                {
                    // Looks up the status label in dictionary 7035 by valsl equal to pr_status,
                    // without the arc filter, so an archived status still supplies a label. This
                    // runs one MainDict query per client.
                    mgo_slov prStatus = MainDict.Entities.FirstOrDefault(r => r.nomsl == 7035 && r.valsl == k.pr_status);
                    // With a match, the label is the GetFIO result followed by the status rdesc in
                    // parentheses, for example "name (status)". With no match, it is just the
                    // GetFIO result.
                    if (prStatus != null)
                        res.Add(new mgo_slov() { rdesc = k.UidKli.ToString(), rdescf = k.GetFIO() + " (" + prStatus.rdesc + ")" });
                    else
                        res.Add(new mgo_slov() { rdesc = k.UidKli.ToString(), rdescf = k.GetFIO() });
                }

                return res;
            }
        }

        /// <summary>
        /// Keeps only valsl 1, 2 and 6 of dictionary 7013, ordered by rdesc. The OrderBy runs
        /// before Where, and Where preserves that order.
        /// </summary>
        public List<mgo_slov> SlovVidPP { get { short[] vals = new short[] { 1, 2, 6 }; return MainDict.Entities.OrderBy(s => s.rdesc).Where(r => r.arc == false && r.nomsl == 7013 && vals.Contains(r.valsl)).ToList(); } }

        /// <summary>
        /// Dictionary 7033, limited to valsl 1, 2 and 3 and left in MainDict's own order, as is
        /// SlovVidProvUl below.
        /// </summary>
        public List<mgo_slov> SlovResult { get { short[] vals = new short[] { 1, 2, 3 }; return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7033 && vals.Contains(r.valsl)).ToList(); } }
        public List<mgo_slov> SlovVidProvUl { get { return MainDict.Entities.Where(r => r.arc == false && r.nomsl == 7007).ToList(); } }
        /// <summary>
        /// These two, like SlovVidPP, are sorted by rdesc before filtering, and the Where keeps
        /// that order.
        /// </summary>
        public List<mgo_slov> SlovTargetProvUl { get { return MainDict.Entities.OrderBy(s => s.rdesc).Where(r => r.arc == false && r.nomsl == 7020).ToList(); } }
        public List<mgo_slov> SlovRezProvUl { get { return MainDict.Entities.OrderBy(s => s.rdesc).Where(r => r.arc == false && r.nomsl == 7038).ToList(); } }
        
    }
}

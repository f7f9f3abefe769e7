/*
 * Manages scanned documents attached to one client record, mgo_kli. Init loads the client and its
 * mgo_docscans rows into ItemsScans. The add and delete commands change that collection and then
 * call SaveItemsScans, which makes the stored rows for the client match it. Adding opens a file
 * picker, builds a scan row stamped with the current user, program type and chosen document type,
 * and takes its content from IScanDocTransformService. Every change is saved at once, and Init
 * should run first so that Kli and ItemsScans belong to the intended client.
 */
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Models.MigrationModels;
using ValmeVan.Domain.Services.Printing;
using ValmeVan.Presentation.Services.Printing;
using ValmeVan.Domain.Services.ProgramConfiguration;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Entity.Migrations;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.IO;
using ValmeVan.Domain;
using ValmeVan.Domain.Services;

namespace ValmeVan.Presentation.ViewModel
{
    public class ListKliScansViewModel : ScalableViewModel
    {
        public const string KliPropertyName = "Kli";
        private Domain.Entities.mgo_kli _kli = new Domain.Entities.mgo_kli();

        public const string DocTypePropertyName = "DocType";
        private short _docType = 0;

        public const string ItemsScansPropertyName = "ItemsScans";
        private ObservableCollection<Domain.Entities.mgo_docscans> _itemsScans = new ObservableCollection<Domain.Entities.mgo_docscans>();

        private Domain.Entities.BellatorContext _context;
        /// <summary>
        /// Static, so all instances share this field, and each constructor overwrites it with the
        /// service it was given.
        /// </summary>
        static IScanDocTransformService _scanDocTransformService;

        public List<ValmeVan.Domain.Entities.mgo_slov> SlovTipDocScan
        {
            get
            {
                // Offers entries of dictionary 7003 whose valsl is 11, 17 or 7, queried on each
                // read.
                var SlovTipDocScan = _context.mgo_slov.Where(r => r.nomsl == 7003 && (r.valsl == 11 || r.valsl == 17 || r.valsl == 7)).ToList();
                return SlovTipDocScan;
            }
        }


        #region Properties

        public Domain.Entities.mgo_kli Kli
        {
            get
            {
                return _kli;
            }

            set
            {
                if (_kli == value)
                {
                    return;
                }

                var oldValue = _kli;
                _kli = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(KliPropertyName);
            }
        }
        public short DocType
        {
            get { return _docType; }
            set
            {
                if (_docType == value)
                {
                    return;
                }

                var oldValue = _docType;
                _docType = value;

                // Update bindings, no broadcast
                RaisePropertyChanged(DocTypePropertyName);
            }
        }
        public ObservableCollection<Domain.Entities.mgo_docscans> ItemsScans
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

                // Update bindings, no broadcast
                RaisePropertyChanged(ItemsScansPropertyName);
            }
        }
        #endregion
        #region Commands
        public RelayCommand AddScanDocCommand { get; private set; }

        public RelayCommand<Guid> DeleteScanDocCommand { get; private set; }
        #endregion
        #region Constructor
        public ListKliScansViewModel(Domain.Entities.BellatorContext context, IScanDocTransformService scanDocTransformService)
        {
            _context = context;

            _scanDocTransformService = scanDocTransformService;

            // Adding stays disabled until a document type above zero is chosen; that type is
            // copied into the new row.
            AddScanDocCommand = new RelayCommand(AddScanDoc,
                () => DocType > 0);
            // If no scan has the given id, FirstOrDefault gives null, nothing is removed, and the
            // save still runs.
            DeleteScanDocCommand = new RelayCommand<Guid>((uidScan) =>
            {
                var scan = ItemsScans.FirstOrDefault(i => i.UidScan == uidScan);
                ItemsScans.Remove(scan);
                SaveItemsScans();
            });
        }

        #endregion

        #region Methods
        /// <summary>
        /// The client id must exist: otherwise FirstOrDefault returns null and the next line throws
        /// when it reads UidKli.
        /// </summary>
        public void Init(Guid uidKli)
        {
            this.Kli = _context.mgo_kli.FirstOrDefault(s => s.UidKli == uidKli);

            SetItemsScans(this.Kli.UidKli);
        }
        public void SetItemsScans(Guid uidKli)
        {
            // Replaces the collection rather than clearing it, so bindings get one change
            // notification through the ItemsScans setter.
            this.ItemsScans = new ObservableCollection<Domain.Entities.mgo_docscans>(_context.mgo_docscans.Where(s => s.ParentUid == uidKli).ToList());
        }
        /// <summary>
        /// Deletes each stored scan of this client whose UidScan is missing from ItemsScans, then
        /// upserts every item with AddOrUpdate by key, and commits both in one SaveChanges.
        /// Example: stored A, B and C with ItemsScans holding A and a new D removes B and C,
        /// updates A and inserts D.
        /// </summary>
        public void SaveItemsScans()
        {
            //Удаление всех файлов после добавления и удаления
            var allScansByObj = _context.mgo_docscans.Where(o => o.ParentUid == Kli.UidKli).ToList();

            foreach (var item in allScansByObj)
            {
                if (!ItemsScans.Select(d => d.UidScan).Contains(item.UidScan))
                {
                    _context.mgo_docscans.Remove(item);
                }

            }

            foreach (var item in ItemsScans)
            {
                _context.mgo_docscans.AddOrUpdate(item);
            }

            _context.SaveChanges();
        }
        #endregion
        private void AddScanDoc()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();  // Создаем диалог добавления
            openFileDialog.Filter = "Все поддерживаемые файлы (*.jpeg;*.jpg;*.png;*.pdf)|*.jpeg;*.jpg;*.png;*.pdf";
            // ShowDialog returns a nullable bool; only true proceeds, so a cancelled picker
            // changes nothing.
            if (openFileDialog.ShowDialog() == true)//если диалоговое окно вызвано
            {
                string patchFile = openFileDialog.FileName;
                FileInfo fileInfo = new FileInfo(patchFile);

                Guid uidKli = this.Kli.UidKli;
                byte parentType = AddrDocPrimParentTypesConverter.GetAddrDocPrimParentTypesByObj(this.Kli);

                // The content is computed before the row is added, so a throw from
                // PrepareGraphicDocument leaves the collection unchanged. DateAdd and DateStatus
                // come from separate DateTime.Now reads.
                ItemsScans.Add(new Domain.Entities.mgo_docscans()
                {
                    UidScan = Guid.NewGuid(),
                    ParentUid = uidKli,
                    ParentType = parentType,
                    ProgType = (short)ProgramContext.ProgramType,
                    DateAdd = DateTime.Now,
                    FioAddEdit = ProgramContext.CurrentUser.GetFamIO(),
                    PrStatus = (short)1,
                    DateStatus = DateTime.Now,
                    LoginStatus = ProgramContext.CurrentUser.login,
                    FioStatus = ProgramContext.CurrentUser.GetFamIO(),
                    DocType = (int)DocType,
                    FileName = fileInfo.Name,
                    FileExtension = fileInfo.Extension,
                    Content = _scanDocTransformService.PrepareGraphicDocument(patchFile)
                });

                // Saved immediately, so the new row reaches the database in this call.
                SaveItemsScans();
            }

        }

    }
}

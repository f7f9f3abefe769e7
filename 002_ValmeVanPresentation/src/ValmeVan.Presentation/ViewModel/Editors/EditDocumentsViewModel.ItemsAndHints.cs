/*
 * Partial editor view model that loads the document's linked rows and shows hint dialogs for
 * filling fields from earlier entered values. SetItemsDk either builds new mgo_dk rows from
 * supplied mgo_kli objects or reloads the saved ones, and SetItemsGun reloads the mgo_lic_or rows.
 * The static hint methods query distinct past values filtered by the entity's current text and
 * write the chosen one back. ShowRslaGunHint does the same for DgDocumentsRsla, choosing from the
 * current organization's records.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.Validation;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight.Threading;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Services;
using ValmeVan.Presentation.ExportInterficece;
using ValmeVan.Presentation.ViewModel.Details;

namespace ValmeVan.Presentation.ViewModel.Editors
{
	/// <summary>
	///     Редактор документа, основанием получения лицензии и т.д.
	/// </summary>
	public partial class EditDocumentsViewModel : EditorBaseViewModel<mgo_doc>
	{
        /// <summary>
        /// With a non-empty list, it appends new rows to the existing ItemsDk without clearing it.
        /// With a null or empty list, it replaces ItemsDk with the rows already stored for uidoc.
        /// </summary>
        public void SetItemsDk(Guid uidoc, List<object> childItems)
		{
			if(childItems != null && childItems.Count > 0)
			{
				// The foreach casts each element to mgo_kli, so any element of another type throws
				// InvalidCastException.
				foreach(mgo_kli k in childItems)
				{
					mgo_dk c = new mgo_dk();
					
					c.Kli = k;
					// Each new row gets a fresh key, is bound to uidoc and copies kodkat, vidpp
					// and datepp from its mgo_kli.
					c.uid = Guid.NewGuid();
					c.uidoc = uidoc;
					c.UidKli = k.UidKli;
					c.kodkat = k.kodkat;
					c.vidpp = k.vidpp;
					c.datepp = k.datepp;

					ItemsDk.Add(c);
				}
			}
			else
			{
				ItemsDk = new ObservableCollection<mgo_dk>();
				// Both repositories must share one context, because Entity Framework cannot join
				// queries from different contexts.
				_kliRepos.Context = _dkRepos.Context;
				// This is an inner join, so a dk row without a matching kli is left out; rows are
				// ordered by kli.f.
				var joinQuery4 =
					from dk in _dkRepos.Entities.Where(s=>s.uidoc == uidoc)
					join kli in _kliRepos.Entities on dk.UidKli equals kli.UidKli
					orderby kli.f
					select new {Dk = dk, Kli = kli};

				foreach(var dkkli in joinQuery4)
				{
					// Attaches the joined mgo_kli so the row carries it just as rows built in the
					// first branch do.
					dkkli.Dk.Kli = dkkli.Kli;
				    ItemsDk.Add(dkkli.Dk);
                        
				}

			}
		}

		public void SetItemsGun(Guid uidoc)
		{
            // Rows flagged IsDeleted are excluded. ToList runs the query once, before the
            // collection is built.
            ItemsGun = new ObservableCollection<mgo_lic_or>(_context.mgo_lic_or.Where(w => w.UidDoc == uidoc && !w.IsDeleted).ToList());
		}

		void RefreshParentTable()
		{
			// Does nothing when the parent does not implement ISelectorable or is null.
			var d = ParentVm as ISelectorable;
			d?.RefreshParentVm();
		}

		public static void ShowDocVidanaHint(mgo_doc entity, IDocumentsRepository docRepos)
		{
			// Each flag turns its filter off when true. Only a passport with a non-blank
			// vidana_code is filtered by code, and only a med card with a non-blank seria is
			// filtered by seria.
			var notPassportOrNotCheckPasspCode =
				entity.tipdoc != (int) eTypeDocuments.Паспорт || String.IsNullOrWhiteSpace(entity.vidana_code);
			var notMedDocOrNotCheckSeria =
				entity.tipdoc != (int) eTypeDocuments.Мед_карта || String.IsNullOrWhiteSpace(entity.seria);
			var vidanaIsNullOrWhiteSpace = String.IsNullOrWhiteSpace(entity.vidana);
			// Distinct keeps ToDictionary from failing on repeated strings; each key and its value
			// are the same text.
			var values = docRepos.Entities.Where(d => d.tipdoc == entity.tipdoc
			                                          && d.vidana != null
			                                          && (vidanaIsNullOrWhiteSpace || d.vidana.Contains(entity.vidana))
			                                          && (notPassportOrNotCheckPasspCode ||
			                                              d.vidana_code.Contains(entity.vidana_code))
			                                          && (notMedDocOrNotCheckSeria || d.seria.Contains(entity.seria))
				)
				.Select(d => d.vidana)
				.Distinct()
				.ToDictionary(d => d, d => (object) d);
			// A null result leaves the entity unchanged.
			var nv = ((App) App.Current).WndManager.ShowHintDialog(values, "");
			if (nv != null)
				entity.vidana = nv.ToString();
		}

		public static void ShowDocOsnVidanaHint(mgo_doc entity, IDocumentsRepository docRepos)
		{
			// This works like ShowDocVidanaHint, but on osn_vidana, with an osn_seria filter that
			// applies only to Свидетельство documents.
			var notSvidDocOrNotCheckOsnSeria =
				entity.tipdoc != (int) eTypeDocuments.Свидетельство || String.IsNullOrWhiteSpace(entity.osn_seria);
			var osnvidanaIsNullOrWhiteSpace = String.IsNullOrWhiteSpace(entity.osn_vidana);
			var values = docRepos.Entities.Where(d => d.tipdoc == entity.tipdoc
			                                          && d.osn_vidana != null
			                                          && (osnvidanaIsNullOrWhiteSpace ||
			                                              d.osn_vidana.Contains(entity.osn_vidana))
			                                          && (notSvidDocOrNotCheckOsnSeria ||
			                                              d.osn_seria.Contains(entity.osn_seria))
				)
				.Select(d => d.osn_vidana)
				.Distinct()
				.ToDictionary(d => d, d => (object) d);
			var nv = ((App) App.Current).WndManager.ShowHintDialog(values, "");
			if (nv != null)
				entity.osn_vidana = nv.ToString();
		}

        void ShowRslaGunHint(string s)
		{
			var is5Cat = false;
			var gunCodes = new List<int>();
			var parentKey = EntityKeyHelper.GetGuidKey(DocParent, Repository.Context);
			var kli = _kliRepos.Entities.FirstOrDefault(e => e.UidKli == parentKey);
			// When the parent's kodkat is 52, only code_gun values whose kindgun_code is 1, 2, 11
			// or 20 are allowed.
			if (kli != null && kli.kodkat == 52)
			{
				is5Cat = true;
				gunCodes =
                    _gunCodesRepository.Entities
					.Where(g => g.kindgun_code == 1 || g.kindgun_code == 2 || g.kindgun_code == 11 || g.kindgun_code == 20)
					.Select(g => g.code_gun)
					.ToList();
			}
			// Grouping by UidKxoor keeps one record per UidKxoor. Each label ends with that key,
			// so labels stay unique. A missing dateot prints as DateTime.MinValue.
			var result = (from o in _orRepos.Entities
						  where o.mgo_kxo.UidUl == ((App)Application.Current).CurrentOrganization.UidUl
								 && o.sostor == 0
								 && o.code_gun>23
								 && (!is5Cat || (o.code_gun != null && gunCodes.Contains(o.code_gun.Value)))
						  group o by o.UidKxoor
                             ).ToList().Select(g => g.FirstOrDefault()).ToDictionary(o => o.orname + " " + o.orseria + " " + o.ornomer + " " + o.gw_orug + "г.в., учет с " + o.dateot.GetValueOrDefault().ToShortDateString() + "г. (" + o.UidKxoor + ")", o => (object)o);
			var r = ((App)Application.Current).WndManager.ShowHintDialog(result, "");
			if (r != null)
			{
				// Only UidKxoor is copied from the chosen record.
				var k = (mgo_kxo_or)r;
				DgDocumentsRsla.UidKxoor = k.UidKxoor;
			}
		}
	}
}

/*
 * Checks whether an entity of one of six types (mgo_ul, mgo_doc, mgo_kli, mgo_ohrobj, mgo_uch,
 * mgo_kxo) has dependent records, and removes those records through the injected repositories when
 * the caller confirms each group. For every non-empty dependent group, the optional
 * canDeleteChildItems callback is asked; a true answer deletes the group, often cascading into
 * that group's own children, and any other answer appends the group's message to a StringBuilder.
 * Some cleanups that ask no question run only while no group has been refused. The returned string
 * lists the refused groups and is empty when nothing blocks deletion; the item passed in is not
 * itself deleted here.
 */
using System;
using System.Linq;
using System.Text;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Facade
{
	/// <summary>
	/// Holds only the repository references received in the constructor and keeps no per-call
	/// state, so the outcome of a call depends only on its arguments and the repositories' current
	/// contents.
	/// </summary>
	public class DeleteFacade
	{
		private readonly IMainDictionary _dicRepos;
		private readonly IAddressesRepository _addrRepos;

		private readonly IDocumentsRepository _docRepos;

		private readonly IFoundersRepository _uchRepos;

		private readonly IOrganizationsRepository _orgRepos;
		private readonly IEmployeesRepository _kliRepos;

		private readonly ISecuredObjectsRepository _ohrRepos;
		private readonly IWeaponRoomsRepository _kxoRepos;
		private readonly IWeaponsRepository _orRepos;

		private readonly IServicesRepository _servRepos;

		/// <summary>
		/// Repositories whose rows point at a document through uidoc; in every cascade they are
		/// emptied for a document before that mgo_doc itself is deleted.
		/// </summary>
		private readonly IDdDocumentsRepository _ddRepos;
		private readonly IDkDocumentsRepository _dkRepos;
		private readonly IDgDocumentsRepository _dgRepos;
		private readonly IDhDocumentsRepository _dhRepos;
		private readonly IPoDocumentsRepository _poRepos;
		private readonly IPlataDocsRepository _payRepos;
		private readonly IDocRekvRepository _rekvRepos;

		/// <summary>
		/// Link rows keyed by UidOhrobj; they are removed with their secured object.
		/// </summary>
		private readonly ISecuredObjectGunsRepository _ohrorRepos;

		/// <summary>
		/// Rows matched by UidUl; only the organisation branch removes them, and only when nothing
		/// was refused.
		/// </summary>
		private readonly IGunNormsRepository _npRepos;

		/// <summary>
		/// Rows matched by ParentUid; every branch except the document branch removes them at its
		/// end, and only when nothing was refused.
		/// </summary>
		private readonly IAnnotationsRepository _primRepos;
		private readonly IDeleteHistoryRepository _deleteHistoryRepository;

		/// <summary>
		/// Each reference is stored as given, with no null checks, so a null repository fails only
		/// when a branch that queries it actually runs.
		/// </summary>
		public DeleteFacade(
			IMainDictionary dicRepos,
			IAddressesRepository addrRepos,
			IFoundersRepository uchRepos,
			IOrganizationsRepository orgRepos,
			IEmployeesRepository kliRepos,
			ISecuredObjectsRepository ohrRepos,
			IWeaponRoomsRepository kxoRepos,
			IWeaponsRepository orRepos,
			IServicesRepository servRepos,
			IDdDocumentsRepository ddRepos,
			IDkDocumentsRepository dkRepos,
			IDgDocumentsRepository dgRepos,
			IDhDocumentsRepository dhRepos,
			IPoDocumentsRepository poRepos,
			IPlataDocsRepository payRepos,
			IDocRekvRepository rekvRepos,
			IDocumentsRepository docRepos,
			ISecuredObjectGunsRepository ohrorRepos,
			IGunNormsRepository npRepos,
			IAnnotationsRepository primRepos,
			IDeleteHistoryRepository deleteHistoryRepository
			)
		{
			_dicRepos = dicRepos;
			_addrRepos = addrRepos;
			_docRepos = docRepos;
			_uchRepos = uchRepos;
			_orgRepos = orgRepos;
			_kliRepos = kliRepos;
			_ohrRepos = ohrRepos;
			_kxoRepos = kxoRepos;
			_orRepos = orRepos;
			_servRepos = servRepos;
			_ddRepos = ddRepos;
			_dkRepos = dkRepos;
			_dgRepos = dgRepos;
			_dhRepos = dhRepos;
			_poRepos = poRepos;
			_payRepos = payRepos;
			_rekvRepos = rekvRepos;
			_ohrorRepos = ohrorRepos;
			_npRepos = npRepos;
			_primRepos = primRepos;
			_deleteHistoryRepository = deleteHistoryRepository;
		}

		/// <summary>
		/// T picks the branch by exact type comparison, so it must be the concrete entity type:
		/// with T as object or a base type no branch matches and an empty string is returned with
		/// nothing checked. uidUl is passed unchanged to every delete call. With a null
		/// canDeleteChildItems no dependent group is ever deleted, and every non-empty group is
		/// reported instead.
		/// </summary>
		public string CheckDeleteAvailability<T>(T item, Guid? uidUl, Predicate<string> canDeleteChildItems = null)
		{
			// Gets one line per refused group, and its Length also serves as the "nothing refused
			// yet" flag for the later cleanup steps, so those steps must stay after every check
			// whose refusal should block them.
			StringBuilder sb = new StringBuilder();

			#region Organizations

			// Six groups are checked in turn: addresses, documents, employees, secured objects,
			// founders and weapon rooms. Refusing one group does not stop the next one from being
			// asked, and groups confirmed earlier stay deleted. Example: addresses confirmed and
			// employees refused means the addresses are deleted, the result holds the employee
			// message, and the annotations, services and norms below are kept.
			if (typeof(T) == typeof(mgo_ul))
			{
				mgo_ul org = item as mgo_ul;
				// The Count() > 0 test is followed by a second query with ToList, which takes a
				// snapshot of the matches, so the loop does not enumerate the same source it
				// removes rows from.
				if (_addrRepos.Entities.Where(c => c.ParentUid == org.UidUl).Count() > 0)
				{
					string sMessage = "У предприятия есть адреса!";
					// The callback receives the message with a confirmation question appended.
					// Because && short-circuits, a null callback goes straight to the else branch
					// and the message is recorded.
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
						foreach (mgo_address rec in _addrRepos.Entities.Where(c => c.ParentUid == org.UidUl).ToList())
						{
							_addrRepos.DeleteEntityByKeyWitUidUl(uidUl, rec, d => true);
						}
					else
						sb.AppendLine(sMessage);
				}
				if (_docRepos.Entities.Where(c => c.ParentUid == org.UidUl).Count() > 0)
				{
					string sMessage = "У предприятия есть документы!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
					{
						// Each document is cascaded: rows from all seven uidoc-keyed repositories
						// that point at doc.uidoc are removed first, and the document itself is
						// removed last, at the end of the loop body.
						foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == org.UidUl).ToList())
						{
							if (_rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
							{
								foreach (mgo_docrekv rec in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
								{
									_rekvRepos.DeleteEntityByKeyWitUidUl(uidUl, rec, qu => true);
								}
							}
							if (_dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
							{
								foreach (mgo_dg rec in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
								{
									_dgRepos.DeleteEntityByKeyWitUidUl(uidUl, rec, qu => true);
								}
							}
							if (_ddRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
							{
								foreach (mgo_dd rec in _ddRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
								{
									_ddRepos.DeleteEntityByKeyWitUidUl(uidUl, rec, qu => true);
								}
							}
							if (_dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
							{
								foreach (mgo_dk rec in _dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
								{
									_dkRepos.DeleteEntityByKeyWitUidUl(uidUl, rec, qu => true);

									// For tipdoc 1, the employee named in the dk row gets pr_prigl
									// reset; for tipdoc 5 or 6, pr_predpisanie is reset instead.
									// The employee is looked up by UidKli and saved back, and a
									// missing employee is skipped. This runs before the employee
									// group below, which may then delete the same employee.
									if (doc.tipdoc == 1)
									{
										mgo_kli cli = _kliRepos.Entities.FirstOrDefault(k => k.UidKli == rec.UidKli);
										if (cli != null)
										{
											cli.pr_prigl = false;
											_kliRepos.AddOrUpdateEntity(cli);
										}
									}

									if (doc.tipdoc == 5 || doc.tipdoc == 6)
									{
										mgo_kli cli = _kliRepos.Entities.FirstOrDefault(k => k.UidKli == rec.UidKli);
										if (cli != null)
										{
											cli.pr_predpisanie = false;
											_kliRepos.AddOrUpdateEntity(cli);
										}
									}
								}
							}
							if (_dhRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
							{
								foreach (mgo_dh rec in _dhRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
								{
									_dhRepos.DeleteEntityByKeyWitUidUl(uidUl, rec, qu => true);
								}
							}

							if (_payRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
							{
								foreach (mgo_plata_doc rec in _payRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
								{
									_payRepos.DeleteEntityByKeyWitUidUl(uidUl, rec, qu => true);
								}
							}

							if (_poRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
							{
								foreach (mgo_po rec in _poRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
								{
									_poRepos.DeleteEntityByKeyWitUidUl(uidUl, rec, qu => true);
								}
							}
							// Runs after all seven child groups, so no uidoc-keyed row is still
							// pointing at the document when it goes.
							_docRepos.DeleteEntityByKeyWitUidUl(uidUl, doc, d => true);
						}
					}
					else
						sb.AppendLine(sMessage);
				}

				// Employees are matched by UidUl. For each one, its addresses and its documents
				// are removed first; those documents lose only their requisite and dg rows before
				// deletion.
				if (_kliRepos.Entities.Where(c => c.UidUl == org.UidUl).Count() > 0)
				{
					string sMessage = "У предприятия есть сотрудники!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
						foreach (mgo_kli rec in _kliRepos.Entities.Where(c => c.UidUl == org.UidUl).ToList())
						{
							if (_addrRepos.Entities.Where(c => c.ParentUid == rec.UidKli).Count() > 0)
							{
								foreach (mgo_address recS in _addrRepos.Entities.Where(c => c.ParentUid == rec.UidKli).ToList())
								{
									_addrRepos.DeleteEntityByKeyWitUidUl(uidUl, recS, qu => true);
								}
							}

							if (_docRepos.Entities.Where(c => c.ParentUid == rec.UidKli).Count() > 0)
							{
								foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == rec.UidKli).ToList())
								{
									if (_rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
									{
										foreach (mgo_docrekv recS in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
										{
											_rekvRepos.DeleteEntityByKeyWitUidUl(uidUl, recS, qu => true);
										}
									}
									if (_dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
									{
										foreach (mgo_dg recS in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
										{
											_dgRepos.DeleteEntityByKeyWitUidUl(uidUl, recS, qu => true);
										}
									}
									_docRepos.DeleteEntityByKeyWitUidUl(uidUl, doc, d => true);
								}
							}
							// The employee is deleted only after its addresses and documents,
							// within the same iteration.
							_kliRepos.DeleteEntityByKeyWitUidUl(uidUl, rec, d => true);
						}
					else
						sb.AppendLine(sMessage);
				}

				// For each secured object, its addresses, its _ohrorRepos link rows and its
				// documents (after their requisite, dg and dk rows) are removed before the object
				// itself.
				if (_ohrRepos.Entities.Where(c => c.UidUl == org.UidUl).Count() > 0)
				{
					string sMessage = "У предприятия есть охраняемые объекты!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
						foreach (mgo_ohrobj rec in _ohrRepos.Entities.Where(c => c.UidUl == org.UidUl).ToList())
						{
							if (_addrRepos.Entities.Where(c => c.ParentUid == rec.UidOhrobj).Count() > 0)
							{
								foreach (mgo_address recSub in _addrRepos.Entities.Where(c => c.ParentUid == rec.UidOhrobj).ToList())
								{
									_addrRepos.DeleteEntityByKeyWitUidUl(uidUl, recSub, qu => true);
								}
							}

							if (_ohrorRepos.Entities.Where(c => c.UidOhrobj == rec.UidOhrobj).Count() > 0)
							{
								foreach (mgo_ohrobj_or recR in _ohrorRepos.Entities.Where(c => c.UidOhrobj == rec.UidOhrobj).ToList())
								{
									_ohrorRepos.DeleteEntityByKeyWitUidUl(uidUl, recR, qu => true);
								}
							}
							if (_docRepos.Entities.Where(c => c.ParentUid == rec.UidOhrobj).Count() > 0)
							{
								foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == rec.UidOhrobj).ToList())
								{
									if (_rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
									{
										foreach (mgo_docrekv recS in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
										{
											_rekvRepos.DeleteEntityByKeyWitUidUl(uidUl, recS, qu => true);
										}
									}
									if (_dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
									{
										foreach (mgo_dg recS in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
										{
											_dgRepos.DeleteEntityByKeyWitUidUl(uidUl, recS, qu => true);
										}
									}
									if (_dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
									{
										foreach (mgo_dk recS in _dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
										{
											_dkRepos.DeleteEntityByKeyWitUidUl(uidUl, recS, qu => true);
										}
									}
									_docRepos.DeleteEntityByKeyWitUidUl(uidUl, doc, d => true);
								}
							}

							_ohrRepos.DeleteEntityByKeyWitUidUl(uidUl, rec, d => true);
						}
					else
						sb.AppendLine(sMessage);
				}

				// A founder carries only addresses here; they are removed before the founder
				// record.
				if (_uchRepos.Entities.Where(c => c.UidUl == org.UidUl).Count() > 0)
				{
					string sMessage = "У предприятия есть учредители!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
						foreach (mgo_uch rec in _uchRepos.Entities.Where(c => c.UidUl == org.UidUl).ToList())
						{
							if (_addrRepos.Entities.Where(c => c.ParentUid == rec.UidUch).Count() > 0)
							{
								foreach (mgo_address recSub in _addrRepos.Entities.Where(c => c.ParentUid == rec.UidUch).ToList())
								{
									_addrRepos.DeleteEntityByKeyWitUidUl(uidUl, recSub, qu => true);
								}
							}

							_uchRepos.DeleteEntityByKeyWitUidUl(uidUl, rec, d => true);
						}
					else
						sb.AppendLine(sMessage);
				}

				// For each weapon room, its addresses, its documents (after their requisite, dg
				// and dk rows) and the weapon rows matched by UidKxo are removed before the room
				// itself.
				if (_kxoRepos.Entities.Where(c => c.UidUl == org.UidUl).Count() > 0)
				{
					string sMessage = "У предприятия есть КХО!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
						foreach (mgo_kxo rec in _kxoRepos.Entities.Where(c => c.UidUl == org.UidUl).ToList())
						{
							if (_addrRepos.Entities.Where(c => c.ParentUid == rec.UidKxo).Count() > 0)
							{
								foreach (mgo_address recSub in _addrRepos.Entities.Where(c => c.ParentUid == rec.UidKxo).ToList())
								{
									_addrRepos.DeleteEntityByKeyWitUidUl(uidUl, recSub, qu => true);
								}
							}
							if (_docRepos.Entities.Where(c => c.ParentUid == rec.UidKxo).Count() > 0)
							{
								foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == rec.UidKxo).ToList())
								{
									if (_rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
									{
										foreach (mgo_docrekv recS in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
										{
											_rekvRepos.DeleteEntityByKeyWitUidUl(uidUl, recS, qu => true);
										}
									}
									if (_dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
									{
										foreach (mgo_dg recS in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
										{
											_dgRepos.DeleteEntityByKeyWitUidUl(uidUl, recS, qu => true);
										}
									}
									if (_dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
									{
										foreach (mgo_dk recS in _dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
										{
											_dkRepos.DeleteEntityByKeyWitUidUl(uidUl, recS, qu => true);
										}
									}
									_docRepos.DeleteEntityByKeyWitUidUl(uidUl, doc, d => true);
								}
							}
							if (_orRepos.Entities.Where(c => c.UidKxo == rec.UidKxo).Count() > 0)
							{
								foreach (mgo_kxo_or recP in _orRepos.Entities.Where(c => c.UidKxo == rec.UidKxo).ToList())
								{
									_orRepos.DeleteEntityByKeyWitUidUl(uidUl, recP, qu => true);
								}
							}
							_kxoRepos.DeleteEntityByKeyWitUidUl(uidUl, rec, d => true);
						}
					else
						sb.AppendLine(sMessage);
				}

				// The cleanups from here on ask no question. They run only if every group above
				// was either absent or confirmed, which is exactly when sb is still empty.
				if (sb.Length == 0 && _primRepos.Entities.Where(c => c.ParentUid == org.UidUl).Count() > 0)
				{
					foreach (mgo_prim rec in _primRepos.Entities.Where(c => c.ParentUid == org.UidUl).ToList())
					{
						_primRepos.DeleteEntityByKeyWitUidUl(uidUl, rec, d => true);
					}
				}

				// Services are selected here by comparing UidOhrObj with the organisation's UidUl.
				// The secured-object branch compares the same field with UidOhrobj.
				if (sb.Length == 0 && _servRepos.Entities.Where(c => c.UidOhrObj == org.UidUl).Count() > 0)
				{
					foreach (mgo_services rec in _servRepos.Entities.Where(c => c.UidOhrObj == org.UidUl).ToList())
					{
						_servRepos.DeleteEntityByKeyWitUidUl(uidUl, rec, d => true);
					}
				}

				if (sb.Length == 0 && _npRepos.Entities.Where(c => c.UidUl == org.UidUl).Count() > 0)
				{
					foreach (mgo_np rec in _npRepos.Entities.Where(c => c.UidUl == org.UidUl).ToList())
					{
						_npRepos.DeleteEntityByKeyWitUidUl(uidUl, rec, d => true);
					}
				}
			}

			#endregion

			#region Документы

			// Each uidoc-keyed group is asked about separately, and the delete calls here pass no
			// predicate argument. The document's own children are handled, and the document row
			// itself is left to the caller.
			if (typeof(T) == typeof(mgo_doc))
			{
				mgo_doc doc = item as mgo_doc;

				// Rows in _dgRepos for this document are asked about first; the order of the
				// checks sets the order of the lines in the returned string.
				if (_dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
				{
					string sMessage = "В документе есть ссылка на оружие!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
					{
						foreach (mgo_dg rec in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
						{
							_dgRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
						}
					}
					else
						sb.AppendLine(sMessage);
				}

				if (_ddRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
				{
					string sMessage = "Данный документ ссылается на другие документы!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
					{
						foreach (mgo_dd rec in _ddRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
						{
							_ddRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
						}
					}
					else
						sb.AppendLine(sMessage);
				}

				if (_dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
				{
					string sMessage = "Документ содержит список сотрудников!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
					{
						foreach (mgo_dk rec in _dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
						{
							// Uses the same flag reset as the organisation branch, done for each
							// dk row right after it is deleted: tipdoc 1 clears pr_prigl, and
							// tipdoc 5 or 6 clears pr_predpisanie on the listed employee.
							_dkRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);

							if (doc.tipdoc == 1)
							{
								mgo_kli cli = _kliRepos.Entities.FirstOrDefault(k => k.UidKli == rec.UidKli);
								if (cli != null)
								{
									cli.pr_prigl = false;
									_kliRepos.AddOrUpdateEntity(cli);
								}
							}

							if (doc.tipdoc == 5 || doc.tipdoc == 6)
							{
								mgo_kli cli = _kliRepos.Entities.FirstOrDefault(k => k.UidKli == rec.UidKli);
								if (cli != null)
								{
									cli.pr_predpisanie = false;
									_kliRepos.AddOrUpdateEntity(cli);
								}
							}
						}
					}
					else
						sb.AppendLine(sMessage);
				}

				if (_dhRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
				{
					string sMessage = "Документ содержит список охраняемых объектов!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
					{
						foreach (mgo_dh rec in _dhRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
						{
							_dhRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
						}
					}
					else
						sb.AppendLine(sMessage);
				}

				if (_payRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
				{
					string sMessage = "По документу производилась оплата!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
					{
						foreach (mgo_plata_doc rec in _payRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
						{
							_payRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
						}
					}
					else
						sb.AppendLine(sMessage);
				}

				if (_poRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
				{
					string sMessage = "Документ содержит информацию о проверке ЮЛ!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
					{
						foreach (mgo_po rec in _poRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
						{
							_poRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
						}
					}
					else
						sb.AppendLine(sMessage);
				}

				// Only for tipdoc 31, 57 or 61 does the check also cover other documents whose
				// osn_uidoc points at this one. Confirming passes only those referring mgo_doc
				// rows to delete.
				if (doc.tipdoc == 31 || doc.tipdoc == 57 || doc.tipdoc == 61)
				{
					if (_docRepos.Entities.Where(d => d.osn_uidoc != null && d.osn_uidoc == doc.uidoc).Count() > 0)
					{
						string sMessage = "Документ содержит выписки/свидетельства!";
						if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
						{
							foreach (mgo_doc rec in _docRepos.Entities.Where(d => d.osn_uidoc != null && d.osn_uidoc == doc.uidoc).ToList())
							{
								_docRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
							}
						}
						else
							sb.AppendLine(sMessage);
					}

					// ClearResults runs only if nothing has been refused so far in this branch,
					// counting the groups checked above for every tipdoc. A refusal leaves those
					// results in place.
					if (sb.Length == 0)
						DatabaseHelper.ClearResults(doc.uidoc);
				}

				// Requisite rows are removed without a prompt, and only when no group in this
				// branch was refused. For tipdoc 31, 57 or 61 this comes after ClearResults.
				if (sb.Length == 0 && _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
				{
					foreach (mgo_docrekv rec in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
					{
						_rekvRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
					}
				}
			}

			#endregion

			#region Сотрудники

			// The employee's addresses and documents are asked about as two groups; each document
			// loses its requisite and dg rows before it is deleted. The employee flags handled by
			// the document branches are not touched here.
			if (typeof(T) == typeof(mgo_kli))
			{
				mgo_kli cli = item as mgo_kli;
				if (_addrRepos.Entities.Where(c => c.ParentUid == cli.UidKli).Count() > 0)
				{
					string sMessage = "У сотрудника есть адреса!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
						foreach (mgo_address rec in _addrRepos.Entities.Where(c => c.ParentUid == cli.UidKli).ToList())
						{
							_addrRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
						}
					else
						sb.AppendLine(sMessage);
				}

				if (_docRepos.Entities.Where(c => c.ParentUid == cli.UidKli).Count() > 0)
				{
					string sMessage = "У сотрудника есть документы!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
						foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == cli.UidKli).ToList())
						{
							if (_rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
							{
								foreach (mgo_docrekv recS in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
								{
									_rekvRepos.DeleteEntityByKeyWitUidUl(uidUl, recS);
								}
							}

							if (_dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
							{
								foreach (mgo_dg recS in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
								{
									_dgRepos.DeleteEntityByKeyWitUidUl(uidUl, recS);
								}
							}
							_docRepos.DeleteEntityByKeyWitUidUl(uidUl, doc);
						}
					else
						sb.AppendLine(sMessage);
				}

				// Annotations with ParentUid equal to UidKli are removed silently, and only when
				// both groups above were absent or confirmed.
				if (sb.Length == 0 && _primRepos.Entities.Where(c => c.ParentUid == cli.UidKli).Count() > 0)
				{
					foreach (mgo_prim rec in _primRepos.Entities.Where(c => c.ParentUid == cli.UidKli).ToList())
					{
						_primRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
					}
				}
			}

			#endregion

			#region Охраняемые объекты

			// Addresses, documents and services are each asked about. Documents are cascaded
			// through their requisite, dg and dk rows before deletion.
			if (typeof(T) == typeof(mgo_ohrobj))
			{
				mgo_ohrobj ohr = item as mgo_ohrobj;

				if (_addrRepos.Entities.Where(c => c.ParentUid == ohr.UidOhrobj).Count() > 0)
				{
					string sMessage = "У объекта есть адреса!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
						foreach (mgo_address rec in _addrRepos.Entities.Where(c => c.ParentUid == ohr.UidOhrobj).ToList())
						{
							_addrRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
						}
					else
						sb.AppendLine(sMessage);
				}

				if (_docRepos.Entities.Where(c => c.ParentUid == ohr.UidOhrobj).Count() > 0)
				{
					string sMessage = "У объекта есть документы!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
						foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == ohr.UidOhrobj).ToList())
						{
							if (_rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
							{
								foreach (mgo_docrekv recS in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
								{
									_rekvRepos.DeleteEntityByKeyWitUidUl(uidUl, recS);
								}
							}
							if (_dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
							{
								foreach (mgo_dg recS in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
								{
									_dgRepos.DeleteEntityByKeyWitUidUl(uidUl, recS);
								}
							}
							if (_dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
							{
								foreach (mgo_dk recS in _dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
								{
									_dkRepos.DeleteEntityByKeyWitUidUl(uidUl, recS);
								}
							}
							_docRepos.DeleteEntityByKeyWitUidUl(uidUl, doc);
						}
					else
						sb.AppendLine(sMessage);
				}

				// Services are matched by UidOhrObj against this object's UidOhrobj.
				if (_servRepos.Entities.Where(c => c.UidOhrObj == ohr.UidOhrobj).Count() > 0)
				{
					string sMessage = "У объекта есть услуги!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
						foreach (mgo_services rec in _servRepos.Entities.Where(c => c.UidOhrObj == ohr.UidOhrobj).ToList())
						{
							_servRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
						}
					else
						sb.AppendLine(sMessage);
				}

				// Weapon link rows and annotations are removed without a prompt, and only if none
				// of the three groups above was refused.
				if (sb.Length == 0 && _ohrorRepos.Entities.Where(c => c.UidOhrobj == ohr.UidOhrobj).Count() > 0)
				{
					foreach (mgo_ohrobj_or rec in _ohrorRepos.Entities.Where(c => c.UidOhrobj == ohr.UidOhrobj).ToList())
					{
						_ohrorRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
					}
				}
				if (sb.Length == 0 && _primRepos.Entities.Where(c => c.ParentUid == ohr.UidOhrobj).Count() > 0)
				{
					foreach (mgo_prim rec in _primRepos.Entities.Where(c => c.ParentUid == ohr.UidOhrobj).ToList())
					{
						_primRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
					}
				}
			}

			#endregion

			#region Учредитель

			// Only the founder's addresses are asked about. The annotations go afterwards unless
			// that question was refused.
			if (typeof(T) == typeof(mgo_uch))
			{
				mgo_uch uch = item as mgo_uch;

				if (_addrRepos.Entities.Where(c => c.ParentUid == uch.UidUch).Count() > 0)
				{
					string sMessage = "У учредителя есть адреса!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
						foreach (mgo_address rec in _addrRepos.Entities.Where(c => c.ParentUid == uch.UidUch).ToList())
						{
							_addrRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
						}
					else
						sb.AppendLine(sMessage);
				}
				if (sb.Length == 0 && _primRepos.Entities.Where(c => c.ParentUid == uch.UidUch).Count() > 0)
				{
					foreach (mgo_prim rec in _primRepos.Entities.Where(c => c.ParentUid == uch.UidUch).ToList())
					{
						_primRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
					}
				}
			}

			#endregion

			#region КХО

			// Addresses, documents and weapons are asked about in that order. Documents are
			// cascaded through their requisite, dg and dk rows before deletion.
			if (typeof(T) == typeof(mgo_kxo))
			{
				mgo_kxo kxo = item as mgo_kxo;

				if (_addrRepos.Entities.Where(c => c.ParentUid == kxo.UidKxo).Count() > 0)
				{
					string sMessage = "У КХО есть адрес!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
					{
						foreach (mgo_address rec in _addrRepos.Entities.Where(c => c.ParentUid == kxo.UidKxo).ToList())
						{
							_addrRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
						}
					}
					else
						sb.AppendLine(sMessage);
				}

				if (_docRepos.Entities.Where(c => c.ParentUid == kxo.UidKxo).Count() > 0)
				{
					string sMessage = "У КХО есть документы!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
						foreach (mgo_doc doc in _docRepos.Entities.Where(c => c.ParentUid == kxo.UidKxo).ToList())
						{
							if (_rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
							{
								foreach (mgo_docrekv recS in _rekvRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
								{
									_rekvRepos.DeleteEntityByKeyWitUidUl(uidUl, recS);
								}
							}
							if (_dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
							{
								foreach (mgo_dg recS in _dgRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
								{
									_dgRepos.DeleteEntityByKeyWitUidUl(uidUl, recS);
								}
							}
							if (_dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).Count() > 0)
							{
								foreach (mgo_dk recS in _dkRepos.Entities.Where(c => c.uidoc == doc.uidoc).ToList())
								{
									_dkRepos.DeleteEntityByKeyWitUidUl(uidUl, recS);
								}
							}

							_docRepos.DeleteEntityByKeyWitUidUl(uidUl, doc);
						}
					else
						sb.AppendLine(sMessage);
				}

				// Weapon rows are matched by UidKxo, the same key the organisation branch uses
				// when it removes whole rooms.
				if (_orRepos.Entities.Where(c => c.UidKxo == kxo.UidKxo).Count() > 0)
				{
					string sMessage = "У КХО есть оружие!";
					if (canDeleteChildItems != null && canDeleteChildItems(sMessage + " Подтверждаете удаление?"))
						foreach (mgo_kxo_or rec in _orRepos.Entities.Where(c => c.UidKxo == kxo.UidKxo).ToList())
						{
							_orRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
						}
					else
						sb.AppendLine(sMessage);
				}
				// Annotations go last, only when the address, document and weapon groups were all
				// absent or confirmed.
				if (sb.Length == 0 && _primRepos.Entities.Where(c => c.ParentUid == kxo.UidKxo).Count() > 0)
				{
					foreach (mgo_prim rec in _primRepos.Entities.Where(c => c.ParentUid == kxo.UidKxo).ToList())
					{
						_primRepos.DeleteEntityByKeyWitUidUl(uidUl, rec);
					}
				}
			}

			#endregion


			// An empty string means every non-empty group was confirmed, none existed, or no
			// branch matched T. Otherwise each line names one refused group, in the order checked,
			// ended by AppendLine's newline.
			return sb.ToString();
		}

	}
}

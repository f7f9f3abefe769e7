/*
 * Defines the Entity Framework 6 context that exposes the application's tables as DbSet
 * collections and maps them to the database. One of three constructors picks the connection: a
 * named entry in the app config, a caller-supplied string, or an open DbConnection the context
 * then owns. SaveChanges wraps the base save so that entity validation failures are written to
 * trace output and to the Logger service, one line per failing property, before the same exception
 * reaches the caller. OnModelCreating runs once per context type, when EF first builds the model,
 * and caches the result. It marks most string columns as non-Unicode and sets the few
 * relationships whose cascade or key rules differ from convention.
 */
namespace ValmeVan.Domain.Entities
{
	using System;
	using System.Data.Entity;
	using System.ComponentModel.DataAnnotations.Schema;
	using System.Data.Entity.Validation;
	using ValmeVan.Domain.Services;

	/// <summary>
	/// The attribute tells EF to load MyEntityConfiguration as the code-based configuration for
	/// this context. It must sit on the context type, or be registered before the first context is
	/// created, for EF to find it.
	/// </summary>
	[DbConfigurationType(typeof(MyEntityConfiguration))]
	public class BellatorContext : DbContext
	{
		/// <summary>
		/// The "name=" form makes EF look only for a connection string called BellatorContext in
		/// the application config. If that entry is missing, EF throws instead of falling back to a
		/// database it would create by convention.
		/// </summary>
		public BellatorContext() : base("name=BellatorContext")
		{
		}

		/// <summary>
		/// cnStr is passed to DbContext unchanged. The base class accepts either a full connection
		/// string or a connection-string name, so callers can target a different database without
		/// touching the config entry used by the parameterless constructor.
		/// </summary>
		public BellatorContext(string cnStr) : base(cnStr)
		{
			
		}

		/// <summary>
		/// The true argument is contextOwnsConnection. Disposing this context therefore also
		/// disposes cn, so a caller must not reuse or dispose that connection itself once it has
		/// handed it over.
		/// </summary>
		public BellatorContext(System.Data.Common.DbConnection cn) : base(cn, true)
		{
		}

		/// <summary>
		/// Only this synchronous overload is overridden. Failures raised through other save paths
		/// reach callers without the per-property logging below.
		/// </summary>
		public override int SaveChanges()
		{
			// EF validates tracked Added and Modified entities before sending any SQL. A
			// DbEntityValidationException therefore means nothing was written to the database by
			// this call.
			try
			{
				return base.SaveChanges();
			}
			catch (DbEntityValidationException ex)
			{
				// EntityValidationErrors holds one entry per invalid entity, and each entry can
				// hold several property errors. Two invalid entities with two bad properties each
				// produce four log lines, then one rethrown exception.
				foreach (var validationErrors in ex.EntityValidationErrors)
				{
					foreach (var validationError in validationErrors.ValidationErrors)
					{
						// Each message is built in a fixed form. A property named inn with the
						// error "too long" yields "Property: inn Error: too long".
						string err = String.Format("Property: {0} Error: {1}",
					validationError.PropertyName, validationError.ErrorMessage);
						// The same message goes to System.Diagnostics trace listeners first, so it
						// is recorded even if the application logger is not set up.
						System.Diagnostics.Trace.TraceInformation(err);
						// A fixed prefix is put in front of the formatted error, and the second
						// argument "Error" is passed through to Logger.WriteLog as given.
						Logger.WriteLog("������ ���������� � ���� ��������: " + err, "Error");
					}
				}
				// The bare throw rethrows the original exception with its stack trace intact.
				// Callers still see the failure and must handle it; this method only adds logging.
				throw;
			}
		}



		/// <summary>
		/// These sets cover 58 entity types. EF fills each property when the context is
		/// constructed, because the setters are public. Marking them virtual lets a derived class
		/// or test double replace a set. Fourteen of these types get no fluent settings in
		/// OnModelCreating: dd, dg, dh, dk, docscans, docsrok, ohrobj_or, services, set_np,
		/// set_tarif, slovkodolrr, slovkodregion, tiporg and uvd_regions. Their strings keep EF's
		/// default Unicode mapping unless attributes on those classes say otherwise.
		/// </summary>
		public virtual DbSet<mgo_address> mgo_address { get; set; }
		public virtual DbSet<mgo_add_history> mgo_add_history { get; set; }
		public virtual DbSet<mgo_update_history> mgo_update_history { get; set; }
		public virtual DbSet<mgo_clients> mgo_clients { get; set; }
		public virtual DbSet<mgo_datagrid_column_data> mgo_datagrid_column_data { get; set; }
		public virtual DbSet<mgo_dd> mgo_dd { get; set; }
		public virtual DbSet<mgo_delete_history> mgo_delete_history { get; set; }
		public virtual DbSet<mgo_dg> mgo_dg { get; set; }
		public virtual DbSet<mgo_dh> mgo_dh { get; set; }
		public virtual DbSet<mgo_dk> mgo_dk { get; set; }
		public virtual DbSet<mgo_doc> mgo_doc { get; set; }
		public virtual DbSet<mgo_docrekv> mgo_docrekv { get; set; }
		public virtual DbSet<mgo_docset> mgo_docset { get; set; }
		public virtual DbSet<mgo_docscans> mgo_docscans { get; set; }
		public virtual DbSet<mgo_docsrok> mgo_docsrok { get; set; }
		public virtual DbSet<mgo_dumps> mgo_dumps { get; set; }
		public virtual DbSet<mgo_gun_calibr> mgo_gun_calibr { get; set; }
		public virtual DbSet<mgo_gun_code> mgo_gun_code { get; set; }
		public virtual DbSet<mgo_gun_model> mgo_gun_model { get; set; }
		public virtual DbSet<mgo_kli> mgo_kli { get; set; }
		public virtual DbSet<mgo_kxo> mgo_kxo { get; set; }
		public virtual DbSet<mgo_kxo_or> mgo_kxo_or { get; set; }
		public virtual DbSet<mgo_lic_or> mgo_lic_or { get; set; }
		public virtual DbSet<mgo_notifications> mgo_notifications { get; set; }
		public virtual DbSet<mgo_np> mgo_np { get; set; }
		public virtual DbSet<mgo_ohrobj> mgo_ohrobj { get; set; }
		public virtual DbSet<mgo_ohrobj_or> mgo_ohrobj_or { get; set; }
		public virtual DbSet<mgo_ohrobj_other> mgo_ohrobj_other { get; set; }
		public virtual DbSet<mgo_plata_doc> mgo_plata_doc { get; set; }
		public virtual DbSet<mgo_po> mgo_po { get; set; }
		public virtual DbSet<mgo_prim> mgo_prim { get; set; }
		public virtual DbSet<mgo_region> mgo_region { get; set; }
		public virtual DbSet<mgo_results> mgo_results { get; set; }
		public virtual DbSet<mgo_schedule> mgo_schedule { get; set; }
		public virtual DbSet<mgo_services> mgo_services { get; set; }
		public virtual DbSet<mgo_set_np> mgo_set_np { get; set; }
		public virtual DbSet<mgo_set_tarif> mgo_set_tarif { get; set; }
		public virtual DbSet<mgo_settings> mgo_settings { get; set; }
		public virtual DbSet<mgo_shablons> mgo_shablons { get; set; }
		public virtual DbSet<mgo_slov> mgo_slov { get; set; }
		public virtual DbSet<mgo_slovso> mgo_slovso { get; set; }
		public virtual DbSet<mgo_slovkodolrr> mgo_slovkodolrr { get; set; }
		public virtual DbSet<mgo_slovkodregion> mgo_slovkodregion { get; set; }
		public virtual DbSet<mgo_slstrmom> mgo_slstrmom { get; set; }
		public virtual DbSet<mgo_slvnmo> mgo_slvnmo { get; set; }
		public virtual DbSet<mgo_streets> mgo_streets { get; set; }
		public virtual DbSet<mgo_tip_oh> mgo_tip_oh { get; set; }
		public virtual DbSet<mgo_tiporg> mgo_tiporg { get; set; }
		public virtual DbSet<mgo_traces> mgo_traces { get; set; }
		public virtual DbSet<mgo_uch> mgo_uch { get; set; }
		public virtual DbSet<mgo_ul> mgo_ul { get; set; }
		public virtual DbSet<mgo_uvd> mgo_uvd { get; set; }
		public virtual DbSet<mgo_uvd_regions> mgo_uvd_regions { get; set; }
		public virtual DbSet<mgo_workers> mgo_workers { get; set; }
		/// <summary>
		/// The last four sets use the _v suffix and are configured at the end of OnModelCreating in
		/// the same way as the tables.
		/// </summary>
		public virtual DbSet<mgo_city_v> mgo_city_v { get; set; }
		public virtual DbSet<mgo_obl_v> mgo_obl_v { get; set; }
		public virtual DbSet<mgo_region_v> mgo_region_v { get; set; }
		public virtual DbSet<mgo_ron_v> mgo_ron_v { get; set; }

		/// <summary>
		/// Every IsUnicode call below only compiles on a string property, because it is available
		/// on the configuration returned for string members. Changing any of these properties to
		/// another type means removing its line here. IsUnicode(false) maps the property to a
		/// non-Unicode column, varchar rather than nvarchar on SQL Server, and makes EF send query
		/// parameters for it as non-Unicode. If the mapping and the real column type disagree, SQL
		/// Server has to convert values on comparison.
		/// </summary>
		protected override void OnModelCreating(DbModelBuilder modelBuilder)
		{
			// mgo_address configures eighteen string columns and no relationships. Any new string
			// property on mgo_address is Unicode by default until a matching line is added here.
			modelBuilder.Entity<mgo_address>()
				.Property(e => e.om)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_address>()
				.Property(e => e.addr_full)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_address>()
				.Property(e => e.post_index)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_address>()
				.Property(e => e.obl)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_address>()
				.Property(e => e.ron)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_address>()
				.Property(e => e.gor)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_address>()
				.Property(e => e.street)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_address>()
				.Property(e => e.bld)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_address>()
				.Property(e => e.korp)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_address>()
				.Property(e => e.stroen)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_address>()
				.Property(e => e.vlad)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_address>()
				.Property(e => e.mkrn)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_address>()
				.Property(e => e.flat)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_address>()
				.Property(e => e.telefon)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_address>()
				.Property(e => e.prim)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_address>()
				.Property(e => e.na_cd_reg)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_address>()
				.Property(e => e.e_mail)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_address>()
				.Property(e => e.e_site)
				.IsUnicode(false);

			// mgo_add_history, mgo_update_history and mgo_delete_history each start with Login and
			// Fio. Keeping their mappings alike keeps the three history tables consistent.
			modelBuilder.Entity<mgo_add_history>()
				.Property(e => e.Login)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_add_history>()
				.Property(e => e.Fio)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_add_history>()
				.Property(e => e.Info)
				.IsUnicode(false);

			// mgo_clients has the longest group, covering name, passport, medical, training, work,
			// birthplace and code fields. It ends with the only relationship configured for this
			// entity.
			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.f)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.i)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.o)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.pr_pol)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.pasp_ser)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.pasp_num)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.pasp_vidan)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.street)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.bld)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.korp)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.stroen)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.flat)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.prim)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.rank)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.pasp_grajd)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.pasp_subekt)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.pasp_municip)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.pasp_naspunkt)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.med_ser)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.med_nomer)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.med_vidan)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.med_protivopokaz)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.podg_uchZaved)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.podg_mesto)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.podg_vidan)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.podg_mestoVidachi)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.podg_nomerZachetki)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.rabota_org)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.rabota_inn)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.rojd_subekt)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.rojd_municip)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.rojd_nasPunkt)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.rabota_licNumber)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.podg_docName)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.podg_docSer)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.podg_docNom)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.protNumber)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.keyovd)
				.IsUnicode(false);

			// fk, ik and ok are mapped exactly like f, i and o above. Each needs its own line
			// because the setting applies per property.
			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.fk)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.ik)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.ok)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.place_id)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.upload_to)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.place_id_history)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.unique_id)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.nou_code)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.region_code)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_clients>()
				.Property(e => e.svid_serial)
				.IsUnicode(false);

			// Each mgo_results row must reference a client. The foreign key property is found by
			// EF convention because none is named. With cascade delete off, a client that still
			// has results cannot be deleted until those results are removed or reassigned;
			// otherwise the save fails.
			modelBuilder.Entity<mgo_clients>()
				.HasMany(e => e.mgo_results)
				.WithRequired(e => e.mgo_clients)
				.WillCascadeOnDelete(false);

			// mgo_datagrid_column_data maps three strings: TableName, SelectorName and Header.
			modelBuilder.Entity<mgo_datagrid_column_data>()
				.Property(e => e.TableName)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_datagrid_column_data>()
				.Property(e => e.SelectorName)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_datagrid_column_data>()
				.Property(e => e.Header)
				.IsUnicode(false);

			// mgo_delete_history adds EntityTypeName, DeleteData and EntityKey on top of the Login
			// and Fio fields shared with the other history tables.
			modelBuilder.Entity<mgo_delete_history>()
				.Property(e => e.Login)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_delete_history>()
				.Property(e => e.Fio)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_delete_history>()
				.Property(e => e.EntityTypeName)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_delete_history>()
				.Property(e => e.DeleteData)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_delete_history>()
				.Property(e => e.EntityKey)
				.IsUnicode(false);

			// mgo_doc maps its string columns first, then three relationships. Among the strings
			// are the groups prefixed osn_ and anul_, each mirroring seria, nomdocstr and vidana.
			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.nomdocstr)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.seria)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.vidana)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.vidana_code)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.pr_hand)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.pr_inout)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.inspector)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.osn_keydoc)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.osn_seria)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.osn_nomdocstr)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.osn_vidana)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.anul_keydoc)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.anul_seria)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.anul_nomdocstr)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.anul_vidana)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.keyso)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.blanknumber)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.prim)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_doc>()
				.Property(e => e.LicNumErul)
				.IsUnicode(false);

			// The mgo_results link to a document is optional and uses protocol_id as the foreign
			// key, so a result may have a null protocol_id. When a document is deleted, EF sets
			// protocol_id to null on the results it has loaded.
			modelBuilder.Entity<mgo_doc>()
				.HasMany(e => e.mgo_results)
				.WithOptional(e => e.mgo_doc)
				.HasForeignKey(e => e.protocol_id);

			// Every mgo_docrekv row requires a document, and cascade delete is off. The document's
			// docrekv rows must therefore be deleted before the document itself.
			modelBuilder.Entity<mgo_doc>()
				.HasMany(e => e.mgo_docrekv)
				.WithRequired(e => e.mgo_doc)
				.WillCascadeOnDelete(false);

			// This is a one-to-zero-or-one pair. mgo_doc is the principal and mgo_po is the
			// dependent, so in EF6 the mgo_po primary key is also its foreign key to mgo_doc. An
			// mgo_po cannot be saved without its document.
			modelBuilder.Entity<mgo_doc>()
				.HasOptional(e => e.mgo_po)
				.WithRequired(e => e.mgo_doc);

			// mgo_docrekv and mgo_docset each map a single vl column.
			modelBuilder.Entity<mgo_docrekv>()
				.Property(e => e.vl)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_docset>()
				.Property(e => e.vl)
				.IsUnicode(false);

			// mgo_dumps maps only file_path.
			modelBuilder.Entity<mgo_dumps>()
				.Property(e => e.file_path)
				.IsUnicode(false);

			// mgo_gun_calibr, mgo_gun_code and mgo_gun_model are configured next. The last of
			// these maps only code.
			modelBuilder.Entity<mgo_gun_calibr>()
				.Property(e => e.code)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_gun_calibr>()
				.Property(e => e.sinonim)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_gun_calibr>()
				.Property(e => e.rtype)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_gun_code>()
				.Property(e => e.model_gun_code)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_gun_code>()
				.Property(e => e.model_title)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_gun_code>()
				.Property(e => e.parent)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_gun_model>()
				.Property(e => e.code)
				.IsUnicode(false);

			// mgo_kli maps dateot_doc and datedo_doc here as well. Because IsUnicode only applies
			// to strings, those two properties are strings, not DateTime, and any date handling
			// happens outside this mapping.
			modelBuilder.Entity<mgo_kli>()
				.Property(e => e.f)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kli>()
				.Property(e => e.i)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kli>()
				.Property(e => e.o)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kli>()
				.Property(e => e.inn)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kli>()
				.Property(e => e.dateot_doc)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kli>()
				.Property(e => e.datedo_doc)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kli>()
				.Property(e => e.stop_cd)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kli>()
				.Property(e => e.pr_tipwork)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kli>()
				.Property(e => e.pr_pol)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kli>()
				.Property(e => e.komissname)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kli>()
				.Property(e => e.prim)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kli>()
				.Property(e => e.ProtCkNum)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kli>()
				.Property(e => e.ProtCkUlName)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kli>()
				.Property(e => e.PpUlNameSovm)
				.IsUnicode(false);

			// mgo_kxo maps two columns, while mgo_kxo_or below maps ten.
			modelBuilder.Entity<mgo_kxo>()
				.Property(e => e.kxo_name)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kxo>()
				.Property(e => e.prim)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kxo_or>()
				.Property(e => e.orname)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kxo_or>()
				.Property(e => e.p_use)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kxo_or>()
				.Property(e => e.p_maker)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kxo_or>()
				.Property(e => e.p_uchet)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kxo_or>()
				.Property(e => e.orseria)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kxo_or>()
				.Property(e => e.ornomer)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kxo_or>()
				.Property(e => e.gw_orug)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kxo_or>()
				.Property(e => e.licnom)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kxo_or>()
				.Property(e => e.aktkontr)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_kxo_or>()
				.Property(e => e.prim)
				.IsUnicode(false);

			// mgo_lic_or maps only OrName. Its casing differs from the lower-case names elsewhere,
			// so the property name must match the entity class exactly.
			modelBuilder.Entity<mgo_lic_or>()
				.Property(e => e.OrName)
				.IsUnicode(false);

			// mgo_notifications maps Login, NotificationTypeName and NotificationText.
			modelBuilder.Entity<mgo_notifications>()
				.Property(e => e.Login)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_notifications>()
				.Property(e => e.NotificationTypeName)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_notifications>()
				.Property(e => e.NotificationText)
				.IsUnicode(false);

			// mgo_np maps a single column, pr_norma.
			modelBuilder.Entity<mgo_np>()
				.Property(e => e.pr_norma)
				.IsUnicode(false);

			// mgo_ohrobj maps ten columns. mgo_ohrobj_other repeats the same ten and then adds the
			// Ul-prefixed and other fields that follow.
			modelBuilder.Entity<mgo_ohrobj>()
				.Property(e => e.nameobj)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj>()
				.Property(e => e.rejim)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj>()
				.Property(e => e.pr_finans)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj>()
				.Property(e => e.pr_move_or)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj>()
				.Property(e => e.stop_cd)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj>()
				.Property(e => e.oruzh)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj>()
				.Property(e => e.na_cd_tip_oh)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj>()
				.Property(e => e.NumZay)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj>()
				.Property(e => e.NumVhod)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj>()
				.Property(e => e.prim)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.nameobj)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.rejim)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.pr_finans)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.pr_move_or)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.stop_cd)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.oruzh)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.na_cd_tip_oh)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.NumZay)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.NumVhod)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.prim)
				.IsUnicode(false);

			// The lines from AdresObj onward exist only on mgo_ohrobj_other. A property added to
			// both object tables needs a line in each group.
			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.AdresObj)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.Dogovor)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.Customer)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.Starshiy)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.UlName)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.UlLic)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.UlOlrr)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.UlAdresUr)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.UlAdresFakt)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.UlContactInfo)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.UlRuk)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ohrobj_other>()
				.Property(e => e.UlRxi)
				.IsUnicode(false);

			// mgo_plata_doc maps four strings, including pr_hand and inspector, which also appear
			// on mgo_doc.
			modelBuilder.Entity<mgo_plata_doc>()
				.Property(e => e.bank)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_plata_doc>()
				.Property(e => e.kvit_num)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_plata_doc>()
				.Property(e => e.pr_hand)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_plata_doc>()
				.Property(e => e.inspector)
				.IsUnicode(false);

			// mgo_po is the dependent side of the one-to-zero-or-one link with mgo_doc set up
			// above. These lines set only its string columns.
			modelBuilder.Entity<mgo_po>()
				.Property(e => e.textprov)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_po>()
				.Property(e => e.kemprov)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_po>()
				.Property(e => e.rezultat)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_po>()
				.Property(e => e.prinmeri)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_po>()
				.Property(e => e.pr_predupr)
				.IsUnicode(false);

			// mgo_prim maps one property, which has the same name as the entity.
			modelBuilder.Entity<mgo_prim>()
				.Property(e => e.prim)
				.IsUnicode(false);

			// mgo_region maps eight strings: na_cd, na_cd_pre, rprefix, rdesc, rcenter, rcode,
			// rzone and rnote. mgo_region_v further down maps the same eight in the same way.
			modelBuilder.Entity<mgo_region>()
				.Property(e => e.na_cd)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_region>()
				.Property(e => e.na_cd_pre)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_region>()
				.Property(e => e.rprefix)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_region>()
				.Property(e => e.rdesc)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_region>()
				.Property(e => e.rcenter)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_region>()
				.Property(e => e.rcode)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_region>()
				.Property(e => e.rzone)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_region>()
				.Property(e => e.rnote)
				.IsUnicode(false);

			// mgo_results is the dependent in both the mgo_clients and mgo_doc relationships
			// above. These lines only adjust its string columns.
			modelBuilder.Entity<mgo_results>()
				.Property(e => e.RankResult)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_results>()
				.Property(e => e.ProtocolSerial)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_results>()
				.Property(e => e.ProtocolNumber)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_results>()
				.Property(e => e.RegionResult)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_results>()
				.Property(e => e.NouCodeResult)
				.IsUnicode(false);

			// mgo_schedule maps just Name. mgo_settings then maps its PropertyName, PropertyValue
			// and Description columns.
			modelBuilder.Entity<mgo_schedule>()
				.Property(e => e.Name)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_settings>()
				.Property(e => e.PropertyName)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_settings>()
				.Property(e => e.PropertyValue)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_settings>()
				.Property(e => e.Description)
				.IsUnicode(false);

			// mgo_shablons maps tbname, namedoc and namefile.
			modelBuilder.Entity<mgo_shablons>()
				.Property(e => e.tbname)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_shablons>()
				.Property(e => e.namedoc)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_shablons>()
				.Property(e => e.namefile)
				.IsUnicode(false);

			// mgo_slov and mgo_slovso are configured here. mgo_slovkodolrr and mgo_slovkodregion,
			// although they have DbSets above, get no entries.
			modelBuilder.Entity<mgo_slov>()
				.Property(e => e.rdesc)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_slov>()
				.Property(e => e.rdescf)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_slov>()
				.Property(e => e.grup)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_slovso>()
				.Property(e => e.keyso)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_slovso>()
				.Property(e => e.namefull)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_slovso>()
				.Property(e => e.namekrat)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_slovso>()
				.Property(e => e.adres)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_slovso>()
				.Property(e => e.telefon)
				.IsUnicode(false);

			// mgo_slstrmom maps mo_kod, chet and nechet.
			modelBuilder.Entity<mgo_slstrmom>()
				.Property(e => e.mo_kod)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_slstrmom>()
				.Property(e => e.chet)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_slstrmom>()
				.Property(e => e.nechet)
				.IsUnicode(false);

			// mgo_slvnmo maps six columns, including na_cd_reg and keyovd, which also occur on
			// mgo_address, mgo_uvd and mgo_clients.
			modelBuilder.Entity<mgo_slvnmo>()
				.Property(e => e.kodnmo)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_slvnmo>()
				.Property(e => e.rname)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_slvnmo>()
				.Property(e => e.name2)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_slvnmo>()
				.Property(e => e.na_cd_reg)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_slvnmo>()
				.Property(e => e.nach)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_slvnmo>()
				.Property(e => e.keyovd)
				.IsUnicode(false);

			// mgo_streets maps only rname.
			modelBuilder.Entity<mgo_streets>()
				.Property(e => e.rname)
				.IsUnicode(false);

			// mgo_tip_oh maps icode, icode_pre, namekrat and namefull.
			modelBuilder.Entity<mgo_tip_oh>()
				.Property(e => e.icode)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_tip_oh>()
				.Property(e => e.icode_pre)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_tip_oh>()
				.Property(e => e.namekrat)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_tip_oh>()
				.Property(e => e.namefull)
				.IsUnicode(false);

			// mgo_traces maps five strings: three Nou-prefixed fields plus Login and ClientData.
			modelBuilder.Entity<mgo_traces>()
				.Property(e => e.NouRegion)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_traces>()
				.Property(e => e.NouCode)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_traces>()
				.Property(e => e.NouPlaceId)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_traces>()
				.Property(e => e.Login)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_traces>()
				.Property(e => e.ClientData)
				.IsUnicode(false);

			// mgo_uch maps four columns, ending with prim.
			modelBuilder.Entity<mgo_uch>()
				.Property(e => e.ur_status)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_uch>()
				.Property(e => e.rname)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_uch>()
				.Property(e => e.inn)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_uch>()
				.Property(e => e.prim)
				.IsUnicode(false);

			// mgo_ul maps thirteen columns. LicNumErul appears here as on mgo_doc.
			modelBuilder.Entity<mgo_ul>()
				.Property(e => e.namefull)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ul>()
				.Property(e => e.namekrat)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ul>()
				.Property(e => e.namefirm)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ul>()
				.Property(e => e.regwork)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ul>()
				.Property(e => e.inspector)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ul>()
				.Property(e => e.pr_normap)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ul>()
				.Property(e => e.inn)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ul>()
				.Property(e => e.ogrn)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ul>()
				.Property(e => e.okpo)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ul>()
				.Property(e => e.delo_num)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ul>()
				.Property(e => e.lickey)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ul>()
				.Property(e => e.prim)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ul>()
				.Property(e => e.LicNumErul)
				.IsUnicode(false);

			// mgo_update_history maps the same three properties as mgo_add_history: Login, Fio and
			// Info.
			modelBuilder.Entity<mgo_update_history>()
				.Property(e => e.Login)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_update_history>()
				.Property(e => e.Fio)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_update_history>()
				.Property(e => e.Info)
				.IsUnicode(false);

			// mgo_uvd maps thirteen columns, including the version fields prog_ver, unload_ver and
			// recalc_pp_ver.
			modelBuilder.Entity<mgo_uvd>()
				.Property(e => e.region)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_uvd>()
				.Property(e => e.name_ao)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_uvd>()
				.Property(e => e.name_uvd)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_uvd>()
				.Property(e => e.name_bellator)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_uvd>()
				.Property(e => e.email_uvd)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_uvd>()
				.Property(e => e.email_parent)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_uvd>()
				.Property(e => e.prog_ver)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_uvd>()
				.Property(e => e.pr_cur)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_uvd>()
				.Property(e => e.na_cd_reg)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_uvd>()
				.Property(e => e.unload_ver)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_uvd>()
				.Property(e => e.recalc_pp_ver)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_uvd>()
				.Property(e => e.ComissionCode)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_uvd>()
				.Property(e => e.prim)
				.IsUnicode(false);

			// mgo_workers maps fourteen columns. The _dp-suffixed group repeats dolg, zvan, f, i
			// and o.
			modelBuilder.Entity<mgo_workers>()
				.Property(e => e.dolg)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_workers>()
				.Property(e => e.zvan)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_workers>()
				.Property(e => e.f)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_workers>()
				.Property(e => e.i)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_workers>()
				.Property(e => e.o)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_workers>()
				.Property(e => e.dolg_dp)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_workers>()
				.Property(e => e.zvan_dp)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_workers>()
				.Property(e => e.f_dp)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_workers>()
				.Property(e => e.i_dp)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_workers>()
				.Property(e => e.o_dp)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_workers>()
				.Property(e => e.login)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_workers>()
				.Property(e => e.password)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_workers>()
				.Property(e => e.telefon)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_workers>()
				.Property(e => e.prim)
				.IsUnicode(false);

			// mgo_city_v and mgo_ron_v each map na_cd, cd and rdesc. mgo_obl_v maps only na_cd and
			// rdesc.
			modelBuilder.Entity<mgo_city_v>()
				.Property(e => e.na_cd)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_city_v>()
				.Property(e => e.cd)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_city_v>()
				.Property(e => e.rdesc)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_obl_v>()
				.Property(e => e.na_cd)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_obl_v>()
				.Property(e => e.rdesc)
				.IsUnicode(false);

			// mgo_region_v uses the same eight property names and settings as mgo_region, so a
			// change to one group usually belongs in the other.
			modelBuilder.Entity<mgo_region_v>()
				.Property(e => e.na_cd)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_region_v>()
				.Property(e => e.na_cd_pre)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_region_v>()
				.Property(e => e.rprefix)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_region_v>()
				.Property(e => e.rdesc)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_region_v>()
				.Property(e => e.rcenter)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_region_v>()
				.Property(e => e.rcode)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_region_v>()
				.Property(e => e.rzone)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_region_v>()
				.Property(e => e.rnote)
				.IsUnicode(false);

			// mgo_ron_v is the last entity configured. No relationships are set for any of the _v
			// sets.
			modelBuilder.Entity<mgo_ron_v>()
				.Property(e => e.na_cd)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ron_v>()
				.Property(e => e.cd)
				.IsUnicode(false);

			modelBuilder.Entity<mgo_ron_v>()
				.Property(e => e.rdesc)
				.IsUnicode(false);

		}
	}
}

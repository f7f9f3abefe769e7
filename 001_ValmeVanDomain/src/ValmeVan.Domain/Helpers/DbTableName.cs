namespace ValmeVan.Domain.Helpers
{
    /// <summary>
    /// Имена таблиц БД (используются как DbTableName.mgo_ul.ToString())
    /// </summary>
    public enum DbTableName
    {
        mgo_address,
        mgo_delete_history,
        mgo_dg,
        mgo_dh,
        mgo_dk,
        mgo_doc,
        mgo_docset,
        mgo_kli,
        mgo_kxo,
        mgo_kxo_or,
        mgo_np,
        mgo_ohrobj,
        mgo_ohrobj_or,
        mgo_pp,
        mgo_prim,
        mgo_services,
        mgo_shotor,
        mgo_uch,
        mgo_ul,
        mgo_uvd,
        mgo_workers
    }
}

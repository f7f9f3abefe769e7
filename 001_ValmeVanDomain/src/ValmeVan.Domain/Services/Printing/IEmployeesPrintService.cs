/*
 * Prints through an mgo_shablons template either an mgo_ul with a list of mgo_kli, a single
 * mgo_kli, or an mgo_kli with an mgo_kxo_or.
 */
using System.Collections.Generic;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.Printing
{
    public interface IEmployeesPrintService
    {
        bool DocPrint(mgo_ul org, mgo_shablons shablon, List<mgo_kli> klients);

        bool DocPrintKli(mgo_kli kli, mgo_shablons shablon);

        bool DocPrintKliOr(mgo_kli kli, mgo_shablons shablon, mgo_kxo_or @or);
    }
}

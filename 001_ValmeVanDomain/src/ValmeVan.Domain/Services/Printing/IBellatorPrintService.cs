/*
 * Prints mgo_uvd records through an mgo_shablons template: one record with an optional date
 * period, a list, or a list with an optional period.
 */
using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.Printing
{
    public interface IBellatorPrintService
    {
        bool DocPrint(mgo_uvd uvd, mgo_shablons shablons, DateTime? dateBegin, DateTime? dateEnd);

        bool DocsPrint(List<mgo_uvd> uvds, mgo_shablons shablons);

        bool DocsPrintPeriod(List<mgo_uvd> uvds, mgo_shablons shablons, DateTime? dateBegin, DateTime? dateEnd);
    }
}

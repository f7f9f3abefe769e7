/*
 * Prints an mgo_ul together with a list of mgo_ohrobj records through one mgo_shablons template.
 */
using System.Collections.Generic;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.Printing
{
    public interface IOhrObjPrintService
    {
        bool DocPrint(mgo_ul org, mgo_shablons shablon, List<mgo_ohrobj> ohrobjs);
    }
}

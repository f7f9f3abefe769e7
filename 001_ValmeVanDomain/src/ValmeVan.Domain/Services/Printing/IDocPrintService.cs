/*
 * Prints one mgo_doc or a list of them through an mgo_shablons template, returning a bool.
 */
using System.Collections.Generic;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.Printing
{
    public interface IDocPrintService
    {
        bool DocPrint(mgo_doc doc, mgo_shablons shablon);

        bool DocsPrint(List<mgo_doc> docs, mgo_shablons shablon);
    }
}

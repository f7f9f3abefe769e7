/*
 * Prints one mgo_uch record through an mgo_shablons template, returning a bool.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.Printing
{
    public interface IUchPrintService
    {
        bool DocPrint(mgo_uch uch, mgo_shablons shablon);
    }
}

/*
 * Prints one mgo_kxo record through an mgo_shablons template, returning a bool.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.Printing
{
    public interface IKxoPrintService
    {
        bool DocPrint(mgo_kxo kxo, mgo_shablons shablon);
    }
}

/*
 * Prints one mgo_address record through an mgo_shablons template, returning a bool.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.Printing
{
    public interface IAdresPrintService
    {
        bool DocPrint(mgo_address adres, mgo_shablons shablon);
    }
}

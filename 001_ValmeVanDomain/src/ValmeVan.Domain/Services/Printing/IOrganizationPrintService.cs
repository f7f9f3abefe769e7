/*
 * Prints one mgo_ul record through an mgo_shablons template, returning a bool.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services.Printing
{
    public interface IOrganizationPrintService
    {
        bool DocPrint(mgo_ul org, mgo_shablons shablon);
    }
}

/*
 * Internal service that recalculates the with-gun flag for a list of secured objects.
 */
using System.Collections.Generic;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services
{
    internal interface IRecalcWithGunFlagForObjectsService
    {
        void RecalcWithGunFlagForObjects(List<mgo_ohrobj> objects);
    }
}

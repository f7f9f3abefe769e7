/*
 * Internal service that recalculates the with-gun flag for an organization's employees.
 */
using System.Collections.Generic;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services
{
    internal interface IRecalcWithGunFlagForClientsService
    {
        void RecalcWithGunFlagForClients(mgo_ul ul, List<mgo_kli> clients);
    }
}

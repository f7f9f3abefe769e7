/*
 * Internal service that recalculates the periodic check term for an organization's employees; the
 * log action is optional.
 */
using System.Collections.Generic;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Services
{
    internal interface IRecalcPeriodicCheckTermForClientsService
    {
        void RecalcPeriodicCheckTermForClients(mgo_ul ul, List<mgo_kli> clients, System.Action<string> logAction = null);
    }
}

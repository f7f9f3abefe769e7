/*
 * Internal service that recalculates a flag on the given weapon rooms.
 */
using System.Collections.Generic;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Infrastructure;

namespace ValmeVan.Domain.Services
{
    internal interface IRecalcFlagForKxoService
    {
        void RecalcFlagForKxo(List<mgo_kxo> kxos);
    }
}

/*
 * Internal service that, for a list of organizations, either recalculates the with-gun flag or
 * checks AktPp in protocols, logging through an action.
 */
using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Services
{
    internal interface IRecalcWithGunFlagForOrganizationsService
    {
        void RecalcWithGunFlagForOrganizations(List<mgo_ul> listUl, Action<string> logAction);
        void CheckAktPpInProtocolsForOrganizations(List<mgo_ul> listUl, Action<string> logAction);
    }
}

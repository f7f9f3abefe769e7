/*
 * Copies secured objects: packs CHOP objects into transfer data, then writes one item into another
 * organization by its new uid, returning success.
 */
using System;
using System.Collections.Generic;

namespace ValmeVan.Domain.Services
{
    //сервис отвечает за функциональность копирования
    public interface ISecuredObjectsCopyService
    {
        List<DataFromChopToBellator> UploadSecuredObjectsFromChopToBellatorGet(List<Entities.mgo_ohrobj> securedObjects);

        bool DownloadSecuredObjectToOrganization(DataFromChopToBellator data, Guid newUidUl);
    }
}

/*
 * Copies employees: packs CHOP employees into transfer data, then writes one item into another
 * organization with its priemDate and priemOrderNumber, returning success.
 */
using System;
using System.Collections.Generic;

namespace ValmeVan.Domain.Services
{
    //сервис отвечает за функциональность копирования
    public interface IClientCopyService
    {
        List<DataFromChopToBellator> UploadClientsFromChopToBellatorGet(List<Entities.mgo_kli> clients);

        bool DownloadClientToOrganization(DataFromChopToBellator data, Guid newUidUl, DateTime priemDate, string priemOrderNumber);
    }
}

/*
 * Reads a CHOP exchange file's ChopData, or downloads the file using a department uid, login,
 * ChopData and uidUlTo, logging through the supplied action.
 */
using System;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.Enums;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop
{
    public interface IChopDownloader
    {
        DownloadChopResult Download(string filePath, Action<string> logAction, ProgramTypes programType, Guid uidUvd, string login, ChopData data, Guid uidUlTo);
        ChopData GetChopData(string filePath, Action<string> logAction);
    }
}

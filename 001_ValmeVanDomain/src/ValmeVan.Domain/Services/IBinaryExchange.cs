/*
 * Uploads Bellator data for a list of departments and returns strings, with a flag for the
 * police-department side. It also downloads a Bellator file.
 */
using System;
using System.Collections.Generic;
using ValmeVan.Domain.Models.Enums;

namespace ValmeVan.Domain.Services
{
    public interface IBinaryExchange
    {
        List<string> UploadBellatorToGuvd(List<Guid> lrrs, Action<string> logAction, DateTime? termOfUse, bool fromPoliceDept);
        bool DownloadBellatorToGuvd(string filePath, Action<string> logAction, ProgramTypes programType);
    }
}

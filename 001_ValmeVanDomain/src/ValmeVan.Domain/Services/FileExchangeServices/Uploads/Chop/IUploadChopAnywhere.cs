/*
 * Uploads an organization's data for a program type, logging through the given action.
 */
using System;
using ValmeVan.Domain.Models.Enums;

namespace ValmeVan.Domain.Services.FileExchangeServices.Uploads.Chop
{
    public interface IUploadChopAnywhere
    {
        string Upload(Guid orgId, Action<string> logAction, ProgramTypes programType);
    }
}

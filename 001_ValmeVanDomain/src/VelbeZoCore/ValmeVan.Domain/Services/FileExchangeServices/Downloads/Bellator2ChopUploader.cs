using AutoMapper.Execution;
using Newtonsoft.Json;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Extensions;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository;



namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads
{
    public partial class Bellator2ChopUploader
    {

    }




}

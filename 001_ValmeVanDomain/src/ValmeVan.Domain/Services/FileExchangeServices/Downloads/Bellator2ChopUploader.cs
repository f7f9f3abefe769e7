#region

using System.IO;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using AutoUpdaterDotNET;
using Ionic.Zip;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Entities.Albo;
using ValmeVan.Domain.Entities.Enums;
using ValmeVan.Domain.Entities.ExternalModels.Bellator2ChopModels;
using ValmeVan.Domain.Entities.ExternalModels.Bellator2ChopModels.Tables;
using ValmeVan.Domain.Entities.FileExchange;
using ValmeVan.Domain.Entities.Mapping.Bellator2Chop.ReadExtensions;
using ValmeVan.Domain.Entities.Mapping.Bellator2Chop.TableReadExtensions;
using ValmeVan.Domain.Entities.Mapping.Bellator2Chop.WriteExtensions;
using ValmeVan.Domain.Extensions;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Model.Enums;
using ValmeVan.Domain.Services.BinaryExchangeServices.Uploads;
using ValmeVan.Domain.Services.FileExchangeServices.Abstractions.Downloads;

#endregion //

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads
{
    public partial class Bellator2ChopUploader
    {
        #region Constants

        private readonly BellatorContext _context;
        private readonly string _tmpDir = PathHelper.GetTmpApplicationPath();

        #endregion //

        #region Construct

        /// <summary>
        ///     Конструктор
        /// </summary>
        /// <param name="context"></param>
        public Bellator2ChopUploader(BellatorContext context)
        {
            _context = context;
        }

        #endregion //

        /// <summary>
        ///     Сохранить во временную директорию файл экземпляра типа данных
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="isSync"></param>
        private string SaveTmpPart(object obj, bool isSync = false)
        {
            var cPath = obj.GetType().Name;
            if (isSync) cPath = "sync_" + cPath;

            var savePath = Path.Combine(_tmpDir, cPath);
            Serialization.SerializeDataToJsonFileUnicode(obj, savePath, false);
            return savePath;
        }
    }
}

/*
 * Keeps a database context and a temporary directory, and writes any object as a Unicode JSON file
 * into that directory, naming the file after the object's runtime type and returning the full
 * path.
 */
#region

using System.IO;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using AutoUpdaterDotNET;
using Ionic.Zip;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Extensions;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services.BinaryExchangeServices.Uploads;

#endregion //

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads
{
    public partial class Bellator2ChopUploader
    {
        #region Constants

        private readonly BellatorContext _context;
        /// <summary>
        /// Resolved once, when the instance is created, so every part this instance saves goes to
        /// the same directory.
        /// </summary>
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
            // The runtime type decides the name, so two objects of the same type get one shared
            // path. For example, a Foo with isSync true is saved as sync_Foo.
            var cPath = obj.GetType().Name;
            if (isSync) cPath = "sync_" + cPath;

            // No extension is added, so the file name is only the type name with its optional
            // prefix.
            var savePath = Path.Combine(_tmpDir, cPath);
            Serialization.SerializeDataToJsonFileUnicode(obj, savePath, false);
            return savePath;
        }
    }
}

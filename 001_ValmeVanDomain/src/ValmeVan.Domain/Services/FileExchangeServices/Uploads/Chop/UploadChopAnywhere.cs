using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Models.Enums;
using ValmeVan.Domain.Services.BinaryExchangeServices.Uploads;

namespace ValmeVan.Domain.Services.FileExchangeServices.Uploads.Chop
{
    /// <summary>
    /// Выгрузка предприятия в файл .4op (загружает ChopDownloader): часть "...4op_4op" - ChopData в JSON,
    /// остальные части - таблицы предприятия, выгруженные UlSqlExporter; упаковка MyFileEncoder (windows-1251)
    /// </summary>
    public class UploadChopAnywhere : IUploadChopAnywhere
    {
        private readonly BellatorContext _context;

        public UploadChopAnywhere(BellatorContext context)
        {
            _context = context;
            _context.Configuration.ProxyCreationEnabled = false;
        }

        public string Upload(Guid orgId, Action<string> logAction, ProgramTypes programType)
        {
            var org = _context.mgo_ul.AsNoTracking().First(u => u.UidUl == orgId);
            var uvd = _context.mgo_uvd.AsNoTracking().First(u => u.UidUvd == org.UidUvd);
            logAction("Выгрузка предприятия " + org.namekrat);

            string sessionKey = Guid.NewGuid().ToString();
            string tmpDir = PathHelper.GetTmpApplicationPath();

            var data = new ChopData
            {
                ExchangeProtocolVersion = ProgramContext.ExchangeProtocolVersion,
                UploadProgramType = programType,
                UploadDate = DatabaseHelper.GetCurrentDateTimeFromDb(),
                CreateTablesScript = DatabaseHelper.GetDatabaseTablesScript(),
                Org = org,
                Uvd = uvd,
                Users = _context.mgo_workers.AsNoTracking().Where(w => w.UidUvd == uvd.UidUvd && w.login != "admin").ToList(),
                UvdAddresses = _context.mgo_address.AsNoTracking().Where(a => a.ParentUid == uvd.UidUvd).ToList(),
                UvdDocs = _context.mgo_doc.AsNoTracking().Where(d => d.ParentUid == uvd.UidUvd).ToList(),
                UvdPrims = _context.mgo_prim.AsNoTracking().Where(p => p.ParentUid == uvd.UidUvd).ToList()
            };

            var parts = new List<string>();
            string dataPath = Path.Combine(tmpDir, sessionKey + ".4op_4op");
            // только ASCII (кириллица - \uXXXX): часть читается и как windows-1251, и как UTF-8
            var settings = new JsonSerializerSettings { StringEscapeHandling = StringEscapeHandling.EscapeNonAscii };
            File.WriteAllText(dataPath, JsonConvert.SerializeObject(data, settings), Encoding.ASCII);
            parts.Add(dataPath);

            UlSqlExporter.ExportUlData(logAction, sessionKey, orgId, parts, PathHelper.GetServerUploadsDir(), org.UidUvd);

            logAction("Формирование архива...");
            string fileName = PathHelper.ClearStringForFileName(org.namekrat + "_" + org.ogrn + "_" + DateTime.Now.ToString("dd.MM.yyyy_HH-mm-ss") + "_" +
                                                                uvd.prog_ver + "_" + data.ExchangeProtocolVersion + ".4op", "_");
            string path = Path.Combine(PathHelper.GetServerUploadsDir(), fileName);
            new MyFileEncoder().Encode(path, parts, tmpDir, null);
            foreach (var part in parts)
            {
                File.Delete(part);
            }

            logAction("Выгрузка окончена");
            return path;
        }
    }
}

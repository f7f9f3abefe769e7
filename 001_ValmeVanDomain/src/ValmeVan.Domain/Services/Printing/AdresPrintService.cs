using System;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;
using ValmeVan.Domain.Services.Printing.DocGenerators;

namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Печать актов осмотра по адресам
    /// </summary>
    public class AdresPrintService : IAdresPrintService
    {
        private readonly BellatorContext _context;
        public AdresPrintService(BellatorContext context)
        {
            _context = context;
        }

        public bool DocPrint(mgo_address adres, mgo_shablons shablon)
        {
            var fileData = new FileData();

            switch (shablon.tipshablon)
            {
                case (short)TipShablon.AktOsmVUvedBELLATOR:
                case (short)TipShablon.AktOsmVUvedLRRSOS:
                case (short)TipShablon.AktOsmVUvedOU:
                case (short)TipShablon.AktOsmVUvedOUSOS:
                case (short)TipShablon.AktOsmVUdalOU:
                case (short)TipShablon.AktOsmVUdalOUSOS:
                    fileData = T57Print(adres.UidAddr, shablon);
                    break;
            }

            TemplatesHelper.ShowFile(fileData);

            return true;
        }

        public FileData T57Print(Guid uidAddr, mgo_shablons shablons)
        {
            var generator = new T57Generator(new T57DataSource(_context));
            return generator.Generate(uidAddr, shablons);
        }
    }
}

using System;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;
using ValmeVan.Domain.Services.Printing.DocGenerators;

namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Печать документов по КХО
    /// </summary>
    public class KxoPrintService : IKxoPrintService
    {
        private readonly BellatorContext _context;
        public KxoPrintService(BellatorContext context)
        {
            _context = context;
        }

        public bool DocPrint(mgo_kxo kxo, mgo_shablons shablon)
        {
            var fileData = new FileData();

            switch (shablon.tipshablon)
            {
                case 1: fileData = T131Print(kxo.UidKxo, shablon.namefile); break;
            }

            TemplatesHelper.ShowFile(fileData);

            return true;
        }

        public FileData T131Print(Guid uidKxo, string template)
        {
            var generator = new T131Generator(new T131DataSource(_context));
            return generator.Generate(uidKxo, template);
        }
    }
}

using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models.General;
using ValmeVan.Domain.Services.Printing.DocDataSources;
using ValmeVan.Domain.Services.Printing.DocGenerators;

namespace ValmeVan.Domain.Services.Printing
{
    /// <summary>
    /// Печать документов по учредителям
    /// </summary>
    public class UchPrintService : IUchPrintService
    {
        private readonly BellatorContext _context;
        public UchPrintService(BellatorContext context)
        {
            _context = context;
        }

        public bool DocPrint(mgo_uch uch, mgo_shablons shablon)
        {
            var fileData = new FileData();

            switch (shablon.tipshablon)
            {
                case 1: fileData = T63Print(uch, shablon.namefile); break;
            }

            TemplatesHelper.ShowFile(fileData);

            return true;
        }

        public FileData T63Print(mgo_uch uch, string template)
        {
            var generator = new T63Generator(new T63DataSource(_context));
            return generator.Generate(uch, template);
        }
    }
}

/*
 * Partial ITemplateDataSource that stores the BellatorContext passed to its constructor.
 */
namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    using Entities;

    public partial class T61DataSource : ITemplateDataSource
    {
        /// <summary>
        /// Readonly, so only the constructor can assign it.
        /// </summary>
        private readonly BellatorContext _context;

        public T61DataSource(BellatorContext context)
        {
            _context = context;
        }
    }
}

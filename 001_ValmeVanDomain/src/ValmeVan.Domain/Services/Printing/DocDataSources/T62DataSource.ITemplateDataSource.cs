namespace ValmeVan.Domain.Services.Printing.DocDataSources
{
    using Entities;


    public partial class T62DataSource : ITemplateDataSource
    {
    }
}

using Syncfusion.DocIO.DLS;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Services.Printing.DocGenerators
{
  public class DocumentsCreator
  {
    /// <summary>
    /// Открыть документ по имени
    /// </summary>
    /// <param name="templateName"></param>
    /// <returns></returns>
    public WordDocument GetDocument(string templateName)
    {
      // Each call opens a new document from the template file, so callers never share an instance.
      return new WordDocument(PathHelper.GetTemplatePath(templateName));
    }
  }
}

/*
 * Declares checks on a file name (processable, image, PDF) and a call that turns the document at a
 * full path into a byte array.
 */
namespace ValmeVan.Domain.Services.Printing
{
    public interface IScanDocTransformService
    {
        bool DocumentCanProcess(string fileName);

        bool DetectImage(string fileName);

        bool DetectPdf(string fileName);

        byte[] PrepareGraphicDocument(string documentFullPath);
    }
}

// Stand-in for Syncfusion DocIO (Syncfusion.DocIO.FormatType): the formats a document is saved in.
namespace Syncfusion.DocIO
{
    public enum FormatType
    {
        Docx,
        Rtf
    }
}

/*
 * Exports a WPF FixedDocument to PDF. Each page is drawn to a bitmap at RenderDpi, encoded as PNG,
 * and stretched over a PDF page of the same physical size, so the PDF holds images rather than
 * text.
 */
using System.IO;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using Meldedex.Logging;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace Meldedex.App.WPF.Helper;

public static class DocumentHelper
{
    /// <summary>
    /// WPF units are 1/96 inch, so 192 doubles the pixels per side; an 816-unit-wide page (8.5 in)
    /// becomes a 1632-pixel bitmap.
    /// </summary>
    private const double RenderDpi = 192;

    /// <summary>
    /// Writes each page of the document as one PDF page of the same size. Returns false when the
    /// document cannot be rendered or the file cannot be written.
    /// </summary>
    public static bool TrySaveFixedDocumentAsPdf(FixedDocument document, string path)
    {
        try
        {
            using var pdf = new PdfDocument();
            var paginator = document.DocumentPaginator;
            for (var i = 0; i < paginator.PageCount; i++)
            {
                var page = paginator.GetPage(i);
                var size = page.Size;
                var bitmap = new RenderTargetBitmap(
                    (int)(size.Width * RenderDpi / 96), (int)(size.Height * RenderDpi / 96), RenderDpi, RenderDpi, PixelFormats.Pbgra32);
                bitmap.Render(page.Visual);

                using var stream = new MemoryStream();
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmap));
                encoder.Save(stream);
                // The stream is rewound so XImage reads the PNG from its first byte.
                stream.Position = 0;

                var pdfPage = pdf.AddPage();
                // Converts 1/96-inch units to 1/72-inch points; for example, 816 units become 612
                // points.
                pdfPage.Width = XUnit.FromPoint(size.Width * 72 / 96);
                pdfPage.Height = XUnit.FromPoint(size.Height * 72 / 96);
                using var graphics = XGraphics.FromPdfPage(pdfPage);
                using var image = XImage.FromStream(stream);
                graphics.DrawImage(image, 0, 0, pdfPage.Width.Point, pdfPage.Height.Point);
            }

            pdf.Save(path);
            return true;
        }
        catch (Exception ex)
        {
            LoggerService.LogError(ex);
            return false;
        }
    }
}

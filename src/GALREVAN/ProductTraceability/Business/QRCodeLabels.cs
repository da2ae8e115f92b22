/*
 * Draws one label per code into a new PDF, three across and four down. A page therefore takes 12
 * labels and the 13th code starts a new page. The finished document is written to a MemoryStream
 * and returned.
 */
using PdfSharpCore;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using QRCoder;

namespace GALREVAN.ProductTraceability.Business
{
    /// <summary>
    /// Draws trace codes as labels on A4 pages: a QR image per code with the code printed under it.
    /// </summary>
    public static class QRCodeLabels
    {
        private const int Columns = 3;
        private const int Rows = 4;
        private const double Margin = 30;
        private const double CellSize = 180;
        private const double ImageSize = 140;

        public static MemoryStream DrawPdf(IEnumerable<string> codes)
        {
            var document = new PdfDocument();
            var font = new XFont("DejaVu Sans", 9, XFontStyle.Regular);
            XGraphics graphics = null;
            var index = 0;
            foreach (var code in codes)
            {
                if (index % (Columns * Rows) == 0)
                {
                    // The previous page's graphics are disposed before the next page is added. On
                    // the first pass graphics is still null, so nothing is disposed.
                    graphics?.Dispose();
                    var page = document.AddPage();
                    page.Size = PageSize.A4;
                    graphics = XGraphics.FromPdfPage(page);
                }
                // Example: index 7 sits in column 7 % 3 = 1 and row (7 / 3) % 4 = 2, so x = 30 +
                // 180 = 210 and y = 30 + 360 = 390 points. Index 13 goes to column 1, row 0 of the
                // second page.
                var x = Margin + index % Columns * CellSize;
                var y = Margin + index / Columns % Rows * CellSize;
                using var qrCodeData = new QRCodeGenerator().CreateQrCode(code, QRCodeGenerator.ECCLevel.M);
                var png = new PngByteQRCode(qrCodeData).GetGraphic(10);
                graphics.DrawImage(XImage.FromStream(() => new MemoryStream(png)), x, y, ImageSize, ImageSize);
                graphics.DrawString(code, font, XBrushes.Black, new XRect(x, y + ImageSize, ImageSize, 20), XStringFormats.Center);
                index++;
            }
            if (index == 0)
            {
                // An empty sequence is caught only after the loop, when graphics is still null and
                // no page has been added.
                throw new ArgumentException("NotFound");
            }
            graphics.Dispose();
            var stream = new MemoryStream();
            document.Save(stream, false);
            return stream;
        }
    }
}

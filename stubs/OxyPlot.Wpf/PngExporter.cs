// Stand-in for OxyPlot.Wpf's PngExporter: hands the drawing on to OxyPlot.SkiaSharp's PngExporter.
using System.IO;

namespace OxyPlot.Wpf;

public class PngExporter
{
    public int Width { get; set; } = 600;

    public int Height { get; set; } = 400;

    public void Export(IPlotModel model, Stream stream)
    {
        new OxyPlot.SkiaSharp.PngExporter { Width = Width, Height = Height }.Export(model, stream);
    }
}

// Stand-in for OxyPlot.Wpf's PlotView: a WPF control that shows its Model, drawn to a bitmap by
// OxyPlot.SkiaSharp, at the control's size.
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace OxyPlot.Wpf;

public class PlotView : ContentControl
{
    public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
        nameof(Model), typeof(PlotModel), typeof(PlotView), new PropertyMetadata(null, (d, _) => ((PlotView)d).Redraw()));

    public PlotView()
    {
        SizeChanged += (_, _) => Redraw();
    }

    public PlotModel? Model
    {
        get => (PlotModel?)GetValue(ModelProperty);
        set => SetValue(ModelProperty, value);
    }

    /// <summary>
    /// Redraws only when Model is set or the size changes; in OxyPlot's PlotView,
    /// model.InvalidatePlot also redraws, but not in this stub.
    /// </summary>
    private void Redraw()
    {
        if (Model == null || ActualWidth < 1 || ActualHeight < 1)
        {
            Content = null;
            return;
        }

        using var stream = new MemoryStream();
        new PngExporter { Width = (int)ActualWidth, Height = (int)ActualHeight }.Export(Model, stream);
        stream.Position = 0;
        Content = new Image { Source = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad) };
    }
}

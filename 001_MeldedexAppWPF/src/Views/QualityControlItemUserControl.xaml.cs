using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.ViewModels;
using OxyPlot.Wpf;

namespace Meldedex.App.WPF.Views;

public partial class QualityControlItemView
{
    public QualityControlItemView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Skips the thumbnail when the user has no name. The cast throws if the data context is
    /// another type.
    /// </summary>
    private void ChartButton_Loaded(object sender, RoutedEventArgs e)
    {
        var viewModel = (QualityControlUserViewModel)DataContext;
        if (string.IsNullOrEmpty(viewModel.UserName))
        {
            return;
        }
        // Only the image source is kept; the Image control itself is discarded.
        var thumbnail = CreateChartThumbnail(viewModel);
        ChartImage.Source = thumbnail.Source;
    }

    /// <summary>
    /// Used to show a thumbnail image in the command bar location.
    /// </summary>
    private Image CreateChartThumbnail(QualityControlUserViewModel viewModel)
    {
        // Renders the chart into an in-memory PNG of 500 by 300 pixels.
        var chartService = new ChartService();
        var plotModel = chartService.CreateOriginalChart(viewModel, true);

        var memoryStream = new MemoryStream();

        // Export the chart to PNG
        var pngExporter = new PngExporter { Width = 500, Height = 300 };
        // OnLoad caching reads the whole image when the frame is created.
        pngExporter.Export(plotModel, memoryStream);
        // The decoder reads from the current position, so it goes back to the start of the PNG.
        memoryStream.Position = 0;

        // Create a WPF Image control
        var image = new Image
        {
            Source = BitmapFrame.Create(
                memoryStream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad)
        };

        return image;
    }
}

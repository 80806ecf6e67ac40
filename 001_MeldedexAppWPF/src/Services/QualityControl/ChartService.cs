/*
 * Builds an OxyPlot line chart of one user's quality-control test scores, with one point per test
 * in list order and fixed-step linear axes. CreateOriginalChart builds the series and axes itself
 * and asks two helpers for the axis maxima. The X maximum grows with the number of tests. The Y
 * maximum is 50 whenever any score exists. The thumbnail flag only decides whether the localized
 * title is set.
 */
namespace Meldedex.App.WPF.Services.QualityControl;

using System.Linq;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Common.Resources.Languages;
using ViewModels;

public class ChartService
{
    /// <summary>
    /// Create Original Chart
    /// </summary>
    /// <param name="viewModel"></param>
    /// <param name="isForChartThumbnail"></param>
    /// <returns></returns>
    public PlotModel CreateOriginalChart(QualityControlUserViewModel viewModel, bool isForChartThumbnail = default)
    {
        var plotModel = new PlotModel();

        // Thumbnails leave out the title so the small chart keeps its space for the plot.
        if (!isForChartThumbnail)
        {
            plotModel.Title = I18N.FormattedString("TestDataForX", viewModel.UserName);
        }

        var originalSeries = new LineSeries
        {
            MarkerType = MarkerType.Circle,
            MarkerSize = 4, MarkerStroke = OxyColors.Black,
            MarkerFill = OxyColors.Black
        };

        // The X coordinate is the test's 1-based position in the list, not a stored number, so the
        // third test plots at x = 3.
        var testNumber = 1;

        foreach (var model in viewModel.QualityControlTestViewModels)
        {
            // Precondition: every test here must have a score, because .Value is read without a
            // null check.
            originalSeries.Points.Add(new DataPoint(testNumber, model.Score!.Value));
            testNumber++;
        }

        plotModel.Series.Add(originalSeries);

        // Minimum 0 leaves one unit of space before the first point, which sits at x = 1.
        var xAxis = new LinearAxis
        {
            Position = AxisPosition.Bottom,
            Title = I18N.LocalString("TestNumber"),
            MajorStep = 1,
            MinorStep = 1,
            Minimum = 0,
            Maximum = GetMaximumXAxisValue(viewModel),
            MinorGridlineStyle = LineStyle.Dot,
            TickStyle = TickStyle.Outside,
            MajorTickSize = 10,
            MinorTickSize = 5,
        };

        // When scores exist the Y axis runs from 0 to 50, with labelled ticks every 5 and dotted
        // minor lines every 1.
        var yAxis = new LinearAxis
        {
            Position = AxisPosition.Left,
            Title = I18N.LocalString("Result"),
            MajorStep = 5,
            MinorStep = 1,
            Minimum = 0,
            Maximum = GetMaximumYAxisValue(viewModel),
            MinorGridlineStyle = LineStyle.Dot,
            TickStyle = TickStyle.Outside,
            MajorTickSize = 10,
            MinorTickSize = 5,
        };

        plotModel.Axes.Add(xAxis);
        plotModel.Axes.Add(yAxis);

        return plotModel;
    }

    /// <summary>
    /// GetMaximumYAxisValue
    /// </summary>
    /// <param name="viewModel"></param>
    /// <returns></returns>
    private static double GetMaximumYAxisValue(QualityControlUserViewModel viewModel)
    {
        var qualityControlTestViewModels = viewModel.QualityControlTestViewModels;

        // Max over nullable scores skips nulls and gives null for an empty list or an all-null
        // list. The result is therefore 50 if at least one score has a value, and 0 otherwise.
        return qualityControlTestViewModels.Max(x => x.Score) switch
        {
            not null => 50,
            _ => 0
        };
    }

    /// <summary>
    /// GetMaximumXAxisValue
    /// </summary>
    /// <param name="viewModel"></param>
    /// <returns></returns>
    private static double GetMaximumXAxisValue(QualityControlUserViewModel viewModel)
    {
        var count = viewModel.QualityControlTestViewModels.Count;

        // With 0 to 4 tests the axis ends at 5, so short series keep a fixed width. With 7 tests
        // it ends at 8, which leaves one unit after the last point at x = 7.
        switch (count)
        {
            case 0:
                return 5;
            case < 5:
                return 5;
            default:
                return count + 1;
        }
    }
}

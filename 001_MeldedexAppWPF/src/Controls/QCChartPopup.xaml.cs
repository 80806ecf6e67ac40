/*
 * Window that shows a quality-control chart. The constructor has ChartService build a PlotModel
 * from the given view model, keeps it in MyModel and hands it to MyPlotView for display.
 */
using Meldedex.App.WPF.Services.QualityControl;
using Meldedex.App.WPF.ViewModels;
using OxyPlot;

namespace Meldedex.App.WPF.Controls
{
    /// <summary>
    /// Interaction logic for QCChartPopup.xaml
    /// </summary>
    public partial class QCChartPopup : WindowBase
    {
        public PlotModel MyModel { get; set; }

        public QCChartPopup(QualityControlUserViewModel viewModel)
        {
            InitializeComponent();

            var chartService = new ChartService();
            MyModel = chartService.CreateOriginalChart(viewModel, false);

            MyPlotView.Model = MyModel;
        }
    }
}

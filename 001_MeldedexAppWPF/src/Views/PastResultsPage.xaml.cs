/*
 * Shows the past results list backed by a PastResultsViewModel. Once the list has loaded, it hides
 * the Status column whenever the view model says quality control is not shown.
 */
using Meldedex.App.WPF.Utils;
using Meldedex.App.WPF.ViewModels;
using Meldedex.Logging;
using ListViewLayoutManager;
using System.Windows;
using System.Windows.Controls;

namespace Meldedex.App.WPF.Views;

public partial class PastResultsPage
{
    public PastResultsPage()
    {
        InitializeComponent();
        LoggerService.LogDebug("PastResultsPage initialized.");
        DataContext = new PastResultsViewModel();
    }

    private void PastResultsListView_OnLoaded(object sender, RoutedEventArgs e)
    {
        var listView = (ListView)sender;

        // Find the GridView
        if (listView.View is not GridView gridView)
        {
            return;
        }

        // Get the associated view model
        if (DataContext is not PastResultsViewModel viewModel)
        {
            return;
        }

        // When quality control is on, the Status column stays as laid out in XAML. Only when it is
        // off does the loop below hide it.
        if (viewModel.ShowQualityControl)
        {
            return;
        }

        // Find the 'Status' column
        foreach (GridViewColumn column in gridView.Columns)
        {
            var columnKey = column.GetValue(GridColumnOrder.ColumnKey) as string;

            if (!Equals(columnKey, "Status"))
            {
                continue;
            }

            // Make the column size change when we hide the header
            ProportionalColumn.ApplyWidth(column, 0);

            // Hide the column header
            column.Header = new GridViewColumnHeader { Visibility = Visibility.Collapsed };
            // Only the first column keyed Status is hidden.
            break;
        }
    }
}

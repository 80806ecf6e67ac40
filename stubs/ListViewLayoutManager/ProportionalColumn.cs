// Stand-in for the ListViewLayoutManager library: only ProportionalColumn.ApplyWidth, which the
// program calls to size a GridView column.
using System.Windows.Controls;

namespace ListViewLayoutManager;

public static class ProportionalColumn
{
    /// <summary>
    /// Gives the column the width, which the list keeps as a proportion of its space.
    /// </summary>
    public static void ApplyWidth(GridViewColumn column, double width)
    {
        column.Width = width;
    }
}

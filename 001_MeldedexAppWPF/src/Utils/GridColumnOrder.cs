using Meldedex.App.WPF.Properties;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Meldedex.App.WPF.Utils
{
    ///<summary>
    /// Properties used to implement persistence to user settings of ListView column order
    ///</summary>
    public static class GridColumnOrder
    {
        // These strings *have to* match corresponding settings in Settings.Designer.cs
        public const string QualityControlUsersKey = "QualityControlUsersColumns";
        public const string QualityControlDevicesKey = "QualityControlDevicesColumns";
        public const string QualityControlTestsKey = "QualityControlTestsColumns";
        public const string PastResultsKey = "PastResultsColumns";
        public const string ErrorLogTestsKey = "ErrorLogColumns";
        /// <summary>
        /// A key not in this list is ignored by the callback, so that ListView gets no Loaded
        /// handler and its column order is neither restored nor saved.
        /// </summary>
        private static readonly List<string> ValidSettingsKeys = new List<string>()
        {
            QualityControlUsersKey,
            QualityControlDevicesKey,
            QualityControlTestsKey,
            PastResultsKey,
            ErrorLogTestsKey
        };

        #region ColumnOrderSettingsKey 
        /// <summary>
        /// Controls how the changed column order is saved using Settings.Default
        /// to persist through application restarts
        /// </summary>
        public static readonly DependencyProperty ColumnOrderSettingsKey =
            DependencyProperty.RegisterAttached("ColumnOrderSettingsKey", typeof(string), typeof(GridColumnOrder), new UIPropertyMetadata(ColumnOrderSettingsKeyPropertyChangedCallback));

        public static string GetColumnOrderSettingsKey(DependencyObject obj)
        {
            return (string)obj.GetValue(ColumnOrderSettingsKey);
        }

        public static void SetColumnOrderSettingsKey(DependencyObject obj, string value)
        {
            obj.SetValue(ColumnOrderSettingsKey, value);
        }

        private static void ColumnOrderSettingsKeyPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListView masterView = d as ListView;

            if (masterView == null) return;

            string columnOrderSettingsKey = GetColumnOrderSettingsKey(masterView);
            if (!ValidSettingsKeys.Contains(columnOrderSettingsKey))
            {
                return;
            }

            masterView.Loaded += ListView_Loaded;
        }
        #endregion

        #region ColumnKey 
        public static readonly DependencyProperty ColumnKey =
            DependencyProperty.RegisterAttached("ColumnKey", typeof(string), typeof(GridColumnOrder), new UIPropertyMetadata(null));
        public static string GetColumnKey(DependencyObject obj)
        {
            return (string)obj.GetValue(ColumnKey);
        }
        public static void SetColumnKey(DependencyObject obj, string value)
        {
            obj.SetValue(ColumnKey, value);
        }
        #endregion

        private static void ListView_Unloaded(object sender, RoutedEventArgs e)
        {
            SaveColumnOrder((ListView)sender);
        }
        private static void ListView_Loaded(object sender, RoutedEventArgs e)
        {
            ListView listView = (ListView)sender;
            GridView gridView = listView.View as GridView;
            if (gridView == null) return;
            listView.Unloaded += ListView_Unloaded;
            var window = Window.GetWindow(listView);
            // Closing the window also saves, so the order is kept even if Unloaded does not fire
            // for the list.
            window.Closed += (s, args) =>
            {
                SaveColumnOrder(listView);
            };

            List<string> newColumnKeyList = new List<string>();

            foreach (GridViewColumn column in gridView.Columns)
            {
                string columnKey = column.GetValue(ColumnKey) as string;
                newColumnKeyList.Add(columnKey);
            }


            // Columns are matched by ColumnKey, so a single column without a key turns off
            // restoring for this view.
            if (newColumnKeyList.Any(x => x == null))
            {
                return;
            }

            // We iterate over the saved columnKeys, trying to match each one to to the actual keys coming back from the ListView
            // That last bit is what allows us to add and remove columns from the layout and the persist the change.

            string columnOrderSettingsKey = GetColumnOrderSettingsKey(listView);

            // This cast assumes the setting with this name exists and holds a StringCollection.
            List<string> savedOrder = ((StringCollection)Settings.Default[columnOrderSettingsKey]).Cast<string>().ToList();

            // Do nothing if the layout and the saved key set differ.
            if (!newColumnKeyList.OrderBy(x => x).SequenceEqual(savedOrder.OrderBy(x => x)))
            {
                return;
            }

            var columns = new List<GridViewColumn>();
            // All columns are detached first so they can be added back in the saved order.
            while (gridView.Columns.Count > 0)
            {
                var gridViewColumn = gridView.Columns[0];
                gridView.Columns.Remove(gridViewColumn);
                columns.Add(gridViewColumn);
            }

            foreach (string columnKey in savedOrder)
            {
                // First cannot fail here, because the key lists were checked above to hold the
                // same keys with the same counts.
                var gridViewColumn = columns.First(x => Equals(columnKey, x.GetValue(ColumnKey) as string));
                gridView.Columns.Add(gridViewColumn);
            }
        }

        private static void SaveColumnOrder(ListView listView)
        {
            GridView gridView = listView.View as GridView;

            StringCollection gridViewColumnList = new StringCollection();
            foreach (GridViewColumn column in gridView.Columns)
            {
                string columnKey = column.GetValue(ColumnKey) as string;
                gridViewColumnList.Add(columnKey);
            }

            string columnOrderSettingsKey = GetColumnOrderSettingsKey(listView);
            // This stores the current on-screen order, including columns the user has dragged.
            Settings.Default[columnOrderSettingsKey] = gridViewColumnList;
            Settings.Default.Save();

            // The listView is being unloaded for some reason, so clean up to avoid keeping the whole layout in memory. 
            listView.Loaded -= ListView_Loaded;
            listView.Unloaded -= ListView_Unloaded;
        }
    }
}

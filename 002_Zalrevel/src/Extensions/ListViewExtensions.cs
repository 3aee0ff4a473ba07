/*
 * Makes a GridView's auto-width columns fit their current content again.
 */
using System.Windows.Controls;

namespace Zalrevel.Extensions
{
  public static class ListViewExtensions
  {
    public static void AutoSizeColumns(this ListView listView)
    {
      var gridView = listView?.View as GridView;
      if (gridView == null)
        return;

      foreach (var column in gridView.Columns)
      {
        // Only auto-width (NaN) columns are touched, and fixed widths are kept. Setting
        // ActualWidth and then NaN again makes the GridView measure the column afresh. A null
        // ListView or a non-GridView view does nothing.
        if (double.IsNaN(column.Width))
        {
          column.Width = column.ActualWidth;
          column.Width = double.NaN;
        }
      }
    }
  }
}

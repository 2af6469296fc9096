// Stand-in for the pivot-grid library's grid control, which can't be had here. It is a
// renderer, so it draws nothing: it only holds the data source that the window gives it.
namespace Infragistics.Controls.Grids
{
    using System;
    using System.Windows.Controls;
    using Infragistics.Olap;

    public class XamPivotGrid : Control
    {
        public DataSourceBase DataSource { get; set; }

#pragma warning disable CS0067 // raised only by the drawing that the stand-in leaves out
        public event EventHandler<PivotCellClickedEventArgs> CellDoubleClicked;
#pragma warning restore CS0067
    }

    public class PivotCellClickedEventArgs : EventArgs
    {
    }
}

// Stand-in for the pivot-grid library's flat data source, which can't be had here. Written from
// the callers in src/: it builds a cube from the items' properties, loads filter members,
// applies committed filters and groups the passing items into cells.
namespace Infragistics.Olap.FlatData
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Infragistics.Olap.Data;

    public class FlatDataSource : DataSourceBase
    {
        private IEnumerable _itemsSource;
        private List<object> _items = new List<object>();

        /// <summary>Raised once ItemsSource has built the cube.</summary>
        public event EventHandler Initialized;

        public AreaItemCollection Rows { get; set; } = new AreaItemCollection();

        public AreaItemCollection Columns { get; set; } = new AreaItemCollection();

        /// <summary>The measure names that the XAML gives; the stand-in draws no measure values.</summary>
        public string Measures { get; set; }

        public Result Result { get; private set; }

        /// <summary>
        /// Builds the cube from the item type's public properties, gives Rows and Columns a view
        /// model for each hierarchy that they name, then raises Initialized.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get
            {
                return this._itemsSource;
            }

            set
            {
                this._itemsSource = value;
                this._items = value.Cast<object>().ToList();
                this.Cube = new Cube(value.GetType().GetInterface("IEnumerable`1").GetGenericArguments()[0]);
                foreach (AreaItemCollection area in new[] { this.Rows, this.Columns })
                {
                    foreach (string name in area.HierarchyNames)
                    {
                        // "[Dimension].[Hierarchy]"
                        string[] parts = name.Trim('[', ']').Split(new[] { "].[" }, StringSplitOptions.None);
                        area.Add(this.CreateFilterViewModel(this.Cube.Dimensions[parts[0]].Hierarchies.First(h => h.Name == parts[1])));
                    }
                }

                this.Initialized?.Invoke(this, EventArgs.Empty);
            }
        }

        public override IFilterViewModel CreateFilterViewModel(Hierarchy hierarchy)
        {
            return new FilterViewModel(this, hierarchy);
        }

        /// <summary>
        /// Unless deferred, makes Result a cell for each value of the first Rows hierarchy by
        /// each value of the first Columns hierarchy, holding the indexes of the items that pass
        /// every committed filter, then raises ResultChanged.
        /// </summary>
        public override void RefreshGrid()
        {
            if (this.DeferredLayoutUpdate)
            {
                return;
            }

            List<FilterViewModel> filters = this.Filters.Concat(this.Rows).Concat(this.Columns).OfType<FilterViewModel>().ToList();
            List<int> passing = Enumerable.Range(0, this._items.Count).Where(i => filters.All(f => f.Passes(this._items[i]))).ToList();
            Hierarchy row = ((FilterViewModel)this.Rows[0]).Hierarchy;
            Hierarchy column = ((FilterViewModel)this.Columns[0]).Hierarchy;
            List<object> rowValues = this.DistinctValues(row, passing);
            List<object> columnValues = this.DistinctValues(column, passing);
            Cell[,] cells = new Cell[rowValues.Count, columnValues.Count];
            for (int r = 0; r < rowValues.Count; r++)
            {
                for (int c = 0; c < columnValues.Count; c++)
                {
                    cells[r, c] = new Cell();
                }
            }

            foreach (int i in passing)
            {
                cells[rowValues.IndexOf(row.GetValue(this._items[i])), columnValues.IndexOf(column.GetValue(this._items[i]))].ItemsIndexes.Add(i);
            }

            this.Result = new Result(cells);
            this.OnResultChanged();
        }

        public List<int> GetCellItemsIndexes(Cell cell)
        {
            return cell.ItemsIndexes;
        }

        public object GetRecord(int index)
        {
            return this._items[index];
        }

        /// <summary>The hierarchy's distinct values among the given items, ordered by value.</summary>
        internal List<object> DistinctValues(Hierarchy hierarchy, IEnumerable<int> indexes)
        {
            return indexes.Select(i => hierarchy.GetValue(this._items[i])).Distinct().OrderBy(v => v).ToList();
        }

        internal List<object> DistinctValues(Hierarchy hierarchy)
        {
            return this.DistinctValues(hierarchy, Enumerable.Range(0, this._items.Count));
        }
    }

    /// <summary>A hierarchy's filter: one top member "All" over a member for each value.</summary>
    internal class FilterViewModel : IFilterViewModel
    {
        private readonly FlatDataSource _dataSource;

        /// <summary>The values that the committed selection lets through; null lets all through.</summary>
        private HashSet<object> _committed;

        internal FilterViewModel(FlatDataSource dataSource, Hierarchy hierarchy)
        {
            this._dataSource = dataSource;
            this.Hierarchy = hierarchy;
            this.FilterMembers = new List<IFilterMember> { new FilterMember(this, "All", null, true) };
        }

        public event EventHandler LoadFilterMembersCompleted;

        public string Caption
        {
            get { return this.Hierarchy.Name; }
        }

        public IList<IFilterMember> FilterMembers { get; private set; }

        internal Hierarchy Hierarchy { get; private set; }

        public void CommitChanges()
        {
            IFilterMember all = this.FilterMembers[0];
            if (all.FilterMembers == null)
            {
                this._committed = all.IsSelected ? null : new HashSet<object>();
            }
            else
            {
                this._committed = new HashSet<object>(all.FilterMembers.Where(m => m.IsSelected).Select(m => ((FilterMember)m).Value));
            }
        }

        internal bool Passes(object item)
        {
            return this._committed == null || this._committed.Contains(this.Hierarchy.GetValue(item));
        }

        internal List<object> Values()
        {
            return this._dataSource.DistinctValues(this.Hierarchy);
        }

        internal void OnLoadFilterMembersCompleted()
        {
            this.LoadFilterMembersCompleted?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>"All", whose children are the hierarchy's values, or a value, whose children are none.</summary>
    internal class FilterMember : IFilterMember
    {
        private readonly FilterViewModel _viewModel;
        private readonly bool _isAll;
        private bool _isSelected = true;
        private bool _isExpanded;

        internal FilterMember(FilterViewModel viewModel, string caption, object value, bool isAll)
        {
            this._viewModel = viewModel;
            this.Caption = caption;
            this.Value = value;
            this._isAll = isAll;
        }

        public string Caption { get; private set; }

        public IList<IFilterMember> FilterMembers { get; private set; }

        internal object Value { get; private set; }

        /// <summary>Sets the same on every descendant, and on those loaded later.</summary>
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }

            set
            {
                this._isSelected = value;
                foreach (IFilterMember member in this.FilterMembers ?? new IFilterMember[0])
                {
                    member.IsSelected = value;
                }
            }
        }

        /// <summary>When it turns true and the children are not loaded, loads them, then tells the view model.</summary>
        public bool IsExpanded
        {
            get
            {
                return this._isExpanded;
            }

            set
            {
                bool turnsTrue = value && !this._isExpanded;
                this._isExpanded = value;
                if (!turnsTrue)
                {
                    return;
                }

                if (this.FilterMembers == null)
                {
                    this.FilterMembers = (this._isAll ? this._viewModel.Values() : new List<object>())
                        .Select(v => (IFilterMember)new FilterMember(this._viewModel, Convert.ToString(v, CultureInfo.InvariantCulture), v, false) { IsSelected = this._isSelected })
                        .ToList();
                    this._viewModel.OnLoadFilterMembersCompleted();
                }
            }
        }
    }
}

namespace WpfApplication1
{
    using System.Threading;
    using Infragistics.Olap;
    using Infragistics.Olap.Data;
    using System.ComponentModel;
    using System.Collections.Generic;

    /// <summary>
    /// Utility class for XamPivotGrid filter operations. 
    /// </summary>
    /// <typeparam name="T">The associated class of the PivotGrid. In this case
    /// the type is the same as the data element of the flat data source.</typeparam>
    public class XAMPivotFilterHelper<T>
    {
        /// <summary>
        /// SetFilter and ExpandHierarchy replace this instance on every call, disposing the old
        /// one. The LoadFilterMembersCompleted lambdas read the field when the event fires, so they
        /// signal whichever instance is current at that moment.
        /// </summary>
        internal ManualResetEvent _mre;
        public Infragistics.Olap.FlatData.FlatDataSource FlatDataSource { get; set; }

        /// <summary>
        /// The items on the Pivot Grid control. 
        /// </summary>
        public List<T> Data { get; set; }

        /***********************************************************************
         * Set all filters to true or false given a value. 
         * e.g. All, NA, yes, no...
         * Where given checkbox is found true, all will be set.
         ***********************************************************************/
        public void SetFilter(IFilterMember filter, string value, bool set)
        {
            this._mre?.Dispose();
            this._mre = new ManualResetEvent(false);

            // The caption must equal value exactly, using case-sensitive ordinal string
            // comparison. Every level is visited, so all matching members at any depth are set.
            if (filter.Caption == value)
            {
                filter.IsSelected = set;
            }

            // The member is expanded before recursing so that its children get loaded. Only a load
            // raises the completed event, so WaitOne, which blocks the calling thread until Set is
            // called on the current event, runs only while the children are not loaded yet.
            if (!filter.IsExpanded)
            {
                filter.IsExpanded = true;
                if (filter.FilterMembers == null)
                {
                    this._mre.WaitOne(); // Wait for the change.result to emit
                }
            }

            foreach (IFilterMember member in filter.FilterMembers)
            {
                this.SetFilter(member, value, set);
            }

            return;
        }

        /****************************************************************************************
         * Parses the Viewmodel retrieved from the Pivot Grid and searches for a filter matching
         * the given caption.
         * *************************************************************************************/ 
        public IFilterViewModel GetFilterViewModel(string caption)
        {
            // The search order is Filters, then Rows, then Columns. The first caption match wins.
            // Null means no area holds that caption.
            foreach (IAreaItemViewModel ivm in this.FlatDataSource.Filters)
            {
                if (ivm.Caption == caption)
                {
                    return (IFilterViewModel)ivm;
                }
            }

            foreach (IAreaItemViewModel ivm in this.FlatDataSource.Rows)
            {
                if (ivm.Caption == caption)
                {
                    return (IFilterViewModel)ivm;
                }
            }

            foreach (IAreaItemViewModel ivm in this.FlatDataSource.Columns)
            {
                if (ivm.Caption == caption)
                {
                    return (IFilterViewModel)ivm;
                }
            }

            return null;
        }

        public void ExpandHierarchy(IFilterMember filter, bool value)
        {
            this._mre?.Dispose();
            this._mre = new ManualResetEvent(false);

            // IsExpanded is assigned only when it differs, which avoids a redundant expand or
            // collapse request.
            if (filter.IsExpanded != value)
            {
                filter.IsExpanded = value;
            }

            // The method waits only when children are not loaded yet. A collapse loads nothing, so
            // a member never loaded has nothing to collapse. If FilterMembers is still null after
            // the wait, the loop below throws.
            if (filter.FilterMembers == null)
            {
                if (!value)
                {
                    return;
                }

                this._mre.WaitOne(); // Wait for the change.result to emit
            }

            foreach (IFilterMember member in filter.FilterMembers)
            {
                this.ExpandHierarchy(member, value);
            }

            return;
        }

        /***********************************************************************
         * Given a hierarchy caption and a value, sets all filters to given true or false.
         * e.g. All, NA, yes, no...
         * Where given checkbox is found true, all will be set.
         * *********************************************************************/
        public void FilterOption(string tag, string value, bool set = true)
        {
            IFilterViewModel f = this.GetFilterViewModel(tag);
            
            if (f == null) { return; }

            
            // The handler is removed again once the members are set, so repeated calls on the
            // same view model don't stack handlers.
            System.EventHandler loaded = (s, e) => _mre.Set();
            f.LoadFilterMembersCompleted += loaded;

            // When members are not loaded yet, nothing is selected, but CommitChanges still runs.
            if (f.FilterMembers != null)
            { 
                foreach (IFilterMember filter in f.FilterMembers)
                {
                    this.SetFilter(filter, value, set);
                }
            }
            f.LoadFilterMembersCompleted -= loaded;
            // Selection changes take effect only once they are committed.
            f.CommitChanges();
            return;
        }

        public void FilterOption(IFilterViewModel fvm, string value, bool set = true)
        {
            System.EventHandler loaded = (s, e) => _mre.Set();
            fvm.LoadFilterMembersCompleted += loaded;

            if (fvm.FilterMembers != null)
            {
                foreach (IFilterMember filter in fvm.FilterMembers)
                {
                    this.SetFilter(filter, value, set);
                }
            }
            fvm.LoadFilterMembersCompleted -= loaded;
            fvm.CommitChanges();
            return;
        }

        /// <summary>
        /// The ResultChanged Event of the XamPivotGrid.
        /// </summary>
        /// <param name="sender">The object that initiated the event.</param>
        /// <param name="e">Event arguments.</param>
        public void OnResultChanged(object sender, AsyncCompletedEventArgs e)
        {
            // A list of flat data items from the FlatDataSource
            this.Data = new List<T>();

            // Get the index that cell item from the grid 
            List<int> indexes = this.FlatDataSource.GetCellItemsIndexes(this.FlatDataSource.Result.Cells[this.FlatDataSource.Result.Cells.GetUpperBound(0), this.FlatDataSource.Result.Cells.GetUpperBound(1)]);

            // Add the record from the FlatDataSource given an index (i).
            foreach (int i in indexes) this.Data.Add((T)this.FlatDataSource.GetRecord(i));
        }

        /// <summary>
        /// Event that is raised after the PivotGrid.ResultChanged event. 
        /// This event will process further operations on the DataSource.
        /// </summary>
        /// <param name="sender">The object that initiated the event.</param>
        /// <param name="e">Event arguments.</param>
        public void HierarchyChanged(object sender, AsyncCompletedEventArgs e)
        {
            // Unwire the event after the first event.
            DataSourceBase dataSource = (DataSourceBase)sender;
            // Unsubscribing on the first call makes the rest of this method run only once, after
            // the initial result.
            dataSource.ResultChanged -= this.HierarchyChanged;

            // Switch the expansion mode while the visual members are updated.
            dataSource.HierarchyExpansionMode = HierarchyExpansionMode.DeferredLayoutUpdate;

            // Updates the visual members of the columns.
            dataSource.UpdateVisualMembers(Infragistics.Olap.ExecutionContext.Columns);

            // Updates the visual members of the rows.
            dataSource.UpdateVisualMembers(Infragistics.Olap.ExecutionContext.Rows);

            // Back to default fetch config
            dataSource.HierarchyExpansionMode = HierarchyExpansionMode.Default;

            // Force a refresh
            dataSource.RefreshGrid();

            return;
        }

        /// <summary>
        /// Each call returns a new aggregator bound to this helper's current FlatDataSource, so
        /// FlatDataSource must already be set.
        /// </summary>
        public PctTotalAggregator GetPctTotalAggregator(string baseMeasureName)
        {
            return new PctTotalAggregator(this.FlatDataSource, baseMeasureName);
        }
    }
}

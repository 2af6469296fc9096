// Stand-in for the pivot-grid library, which can't be had here: the aggregation types and the
// data source base that src/ calls, written from those callers.
namespace Infragistics.Olap
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using Infragistics.Olap.Data;

    public enum ExecutionContext
    {
        Rows,
        Columns
    }

    public enum HierarchyExpansionMode
    {
        Default,
        DeferredLayoutUpdate
    }

    public interface IAggregateable
    {
        object GetValue(object item);
    }

    public interface IAggregationResult<TResult, TIntermediate>
    {
        TResult Result { get; }
    }

    public class SingleResult<T> : IAggregationResult<T, T>
    {
        public SingleResult(T value)
        {
            this.Result = value;
        }

        public T Result { get; private set; }
    }

    public abstract class Aggregator<T>
    {
        public abstract IAggregationResult<T, T> Evaluate(IAggregationResult<T, T> oldResult, T value);

        public abstract IAggregationResult<T, T> Evaluate(IAggregationResult<T, T> oldResult, IAggregateable aggregateable, IEnumerable items);
    }

    public abstract class DataSourceBase
    {
        public event AsyncCompletedEventHandler ResultChanged;

        public Cube Cube { get; protected set; }

        public AreaItemCollection Filters { get; set; } = new AreaItemCollection();

        /// <summary>While true, RefreshGrid does nothing.</summary>
        public bool DeferredLayoutUpdate { get; set; }

        /// <summary>Kept for the grid's drawing, which the stand-in leaves out.</summary>
        public HierarchyExpansionMode HierarchyExpansionMode { get; set; }

        public abstract IFilterViewModel CreateFilterViewModel(Hierarchy hierarchy);

        public abstract void RefreshGrid();

        /// <summary>The visual members belong to the grid's drawing: the stand-in draws nothing.</summary>
        public void UpdateVisualMembers(ExecutionContext context)
        {
        }

        protected void OnResultChanged()
        {
            this.ResultChanged?.Invoke(this, new AsyncCompletedEventArgs(null, false, null));
        }
    }
}

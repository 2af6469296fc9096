/*
 * Computes a per-cell average of a measure for a flat-data pivot source by summing each item's
 * value and dividing by the item count. The constructor subscribes to the source's Initialized
 * event so the named base measure is looked up only once the cube exists. Single-value evaluation
 * is refused, so results come only from whole item sets.
 */
namespace WpfApplication1
{
    using Infragistics.Olap;
    using Infragistics.Olap.FlatData;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Custom Aggregator that averages a measure
    /// </summary>
    public class AverageAggregator : Aggregator<decimal>
    {
        FlatDataSource _flatDataSource;
        IAggregateable _baseMeasure;
        string BaseMeasureName;
        /// <summary>
        /// Initializes a new instance of the <see cref="AverageAggregator"/> class.
        /// </summary>
        /// <param name="flatDataSource">Target Flat Data Source for which we create this Aggregator</param>
        /// <param name="baseMeasureName">Name of the base measure</param>
        public AverageAggregator(FlatDataSource flatDataSource, string baseMeasureName)
        {
            BaseMeasureName = baseMeasureName;
            this._flatDataSource = flatDataSource;
            this._flatDataSource.Initialized += this.DataSource_Initialized;
        }
        void DataSource_Initialized(object sender, EventArgs e) 
        {
            // The cube is available only after initialization, so this lookup happens here rather
            // than in the constructor.
            _baseMeasure = (IAggregateable)this._flatDataSource.Cube.Measures[BaseMeasureName];
        }

        public override IAggregationResult<decimal, decimal> Evaluate(IAggregationResult<decimal, decimal> oldResult, decimal value)
        {
            // An average needs the item count as well as a running value, so it can't be built up
            // one value at a time.
            throw new NotSupportedException("Only whole item sets can be evaluated.");
        }

        public override IAggregationResult<decimal, decimal> Evaluate(IAggregationResult<decimal, decimal> oldResult, IAggregateable aggregateable, IEnumerable items)
        {
            decimal sum=0;        
            decimal boundCount = 0;
            
            foreach (object item in items)
            {
                
                // Each value is unboxed straight to decimal, so a boxed value of any other type
                // throws InvalidCastException.
                sum += (decimal)aggregateable.GetValue(item);
                boundCount++;

            }

            // An empty item set leaves the sum at 0 and returns 0 instead of dividing by zero. For
            // example, incomes 100, 112 and 95 give 307 / 3 = 102.333...
            if(boundCount > 0)
                sum /= boundCount;
            
            
            return new SingleResult<decimal>(sum);
        }
    }
}

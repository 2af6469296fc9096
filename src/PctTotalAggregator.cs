namespace WpfApplication1
{
    using Infragistics.Olap;
    using Infragistics.Olap.FlatData;
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Custom Aggregator that divides the sum of a measure by the sum of a base measure
    /// </summary>
    public class PctTotalAggregator : Aggregator<decimal>
    {
        FlatDataSource _flatDataSource;
        IAggregateable _baseMeasure;
        string BaseMeasureName;
        /// <summary>
        /// Initializes a new instance of the <see cref="PctTotalAggregator"/> class.
        /// </summary>
        /// <param name="flatDataSource">Target Flat Data Source for which we create this Aggregator</param>
        /// <param name="baseMeasureName">Name of the measure whose values the sum is divided by</param>
        public PctTotalAggregator(FlatDataSource flatDataSource, string baseMeasureName)
        {
            BaseMeasureName = baseMeasureName;
            this._flatDataSource = flatDataSource;
            // The base measure is resolved only when Initialized fires. The aggregator must
            // therefore exist before the source initializes, or _baseMeasure stays null.
            this._flatDataSource.Initialized += this.DataSource_Initialized;
        }
        void DataSource_Initialized(object sender, EventArgs e) 
        {
            _baseMeasure = (IAggregateable)this._flatDataSource.Cube.Measures[BaseMeasureName];
        }

        public override IAggregationResult<decimal, decimal> Evaluate(IAggregationResult<decimal, decimal> oldResult, decimal value)
        {
            // Incremental evaluation is unsupported. The ratio needs both sums over the full item
            // set.
            throw new NotSupportedException("Only whole item sets can be evaluated.");
        }

        public override IAggregationResult<decimal, decimal> Evaluate(IAggregationResult<decimal, decimal> oldResult, IAggregateable aggregateable, IEnumerable items)
        {
            decimal sum=0;        
            decimal baSum=0;
            
            foreach (object item in items)
            {
                
                // The cast unboxes, so GetValue must return a boxed decimal. An int or double here
                // throws InvalidCastException.
                sum += (decimal)aggregateable.GetValue(item);
                baSum += (decimal)_baseMeasure.GetValue(item);

            }

            // For example, a sum of 200 over a base sum of 400 gives 0.5. A zero base yields 0
            // instead of a DivideByZeroException.
            decimal rsum = (baSum==0) ? 0 : sum/baSum;
            
            
            return new SingleResult<decimal>(rsum);
        }
    }
}

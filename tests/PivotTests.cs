/*
 * Tests that drive XAMPivotFilterHelper against a FlatDataSource of five Person records, with
 * TypeCode on rows and Gender on columns. Each test builds the source through the
 * AreaItemCollection converter in the constructor, then calls Load, which sets ItemsSource and
 * adds a BirthDate filter. The aggregator tests build their aggregator before Load, so
 * construction must not need the cube. The tests then assert which records land in cells, how
 * filter view models are found and expanded, how often ResultChanged fires, and what the
 * aggregators compute.
 */
namespace WpfApplication1.Tests
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading.Tasks;
    using Infragistics.Olap;
    using Infragistics.Olap.Data;
    using Infragistics.Olap.FlatData;
    using Xunit;

    /// <summary>
    /// The first commit's classes joined as MainWindow.xaml and PeopleGrid_Loaded join them,
    /// without the window itself, which needs WPF.
    /// </summary>
    public class PivotTests
    {
        /// <summary>
        /// The cube makes every property a dimension and only the decimal ones measures, so
        /// AgeGroup and Income serve as measures below.
        /// </summary>
        private static readonly Person D1M = new Person { Gender = "M", TypeCode = "D", AgeGroup = 2.5m, BirthDate = "12/1/1988", Income = 100 };
        private static readonly Person D1F = new Person { Gender = "F", TypeCode = "D", AgeGroup = 12, BirthDate = "12/1/1988", Income = 113 };
        private static readonly Person B6M = new Person { Gender = "M", TypeCode = "B", AgeGroup = 3, BirthDate = "12/6/1988", Income = 112 };
        private static readonly Person E5F = new Person { Gender = "F", TypeCode = "E", AgeGroup = 1, BirthDate = "12/5/1988", Income = 86 };
        private static readonly Person E1M = new Person { Gender = "M", TypeCode = "E", AgeGroup = 7, BirthDate = "12/1/1988", Income = 95 };
        private static readonly Person[] People = { D1M, D1F, B6M, E5F, E1M };

        private readonly XAMPivotFilterHelper<Person> helper = new XAMPivotFilterHelper<Person>();

        public PivotTests()
        {
            // As the XAML's resource: Rows, Columns and Measures read from their strings.
            TypeConverter area = TypeDescriptor.GetConverter(typeof(AreaItemCollection));
            // The converter only splits and trims the names; they become view models once
            // ItemsSource is set in Load.
            this.helper.FlatDataSource = new FlatDataSource
            {
                Rows = (AreaItemCollection)area.ConvertFrom("[TypeCode].[TypeCode]"),
                Columns = (AreaItemCollection)area.ConvertFrom("[Gender].[Gender]"),
                Measures = "Income"
            };
        }

        private FlatDataSource Source
        {
            get { return this.helper.FlatDataSource; }
        }

        [Fact]
        public void FilterOptionSelectsByCaptionAndCommits()
        {
            this.Load();
            this.helper.FilterOption("BirthDate", "All", false);
            // Loaded but collapsed: expanding it again loads nothing, so nothing may wait for a load.
            this.helper.ExpandHierarchy(this.helper.GetFilterViewModel("BirthDate").FilterMembers[0], false);
            // Task.Run with a 10-second Wait turns a hang in FilterOption into a failed assertion.
            Assert.True(Task.Run(() => this.helper.FilterOption("BirthDate", "12/1/1988", true)).Wait(10000));
            this.helper.FilterOption("AgeGroup", "All", false);
            this.helper.FilterOption(this.helper.GetFilterViewModel("Gender"), "F", false);
            this.Source.RefreshGrid();

            // BirthDate 12/1/1988 keeps D1M, D1F and E1M, and dropping F leaves D1M and E1M. Rows
            // D and E by column M give cells that Cast walks row by row, so D1M comes first.
            Assert.Equal(new[] { D1M, E1M }, this.Source.Result.Cells.Cast<Cell>()
                .SelectMany(this.Source.GetCellItemsIndexes).Select(i => this.Source.GetRecord(i)));
        }

        [Fact]
        public void GetFilterViewModelLooksInFiltersThenRowsThenColumns()
        {
            this.Load();
            // A second TypeCode view model, next to the one in Rows, so that finding it shows
            // Filters are searched before Rows.
            IFilterViewModel typeCodeFilter = this.Source.CreateFilterViewModel(this.Source.Cube.Dimensions["TypeCode"].Hierarchies.First());
            this.Source.Filters.Add(typeCodeFilter);

            Assert.Same(this.Source.Filters[0], this.helper.GetFilterViewModel("BirthDate"));
            Assert.Same(typeCodeFilter, this.helper.GetFilterViewModel("TypeCode"));
            Assert.Same(this.Source.Columns[0], this.helper.GetFilterViewModel("Gender"));
            // AgeGroup is in no area, so the lookup finds nothing.
            Assert.Null(this.helper.GetFilterViewModel("AgeGroup"));
        }

        [Fact]
        public void ExpandHierarchyExpandsAndCollapsesEveryLevel()
        {
            this.Load();
            IFilterMember all = this.helper.GetFilterViewModel("TypeCode").FilterMembers[0];
            // A collapse loads nothing, so collapsing members never loaded may not wait for a load.
            Assert.True(Task.Run(() => this.helper.ExpandHierarchy(all, false)).Wait(10000));

            this.helper.ExpandHierarchy(all, true);
            Assert.True(all.IsExpanded);
            // The All member's children are the distinct TypeCode values in sorted order.
            Assert.Equal(new[] { "B", "D", "E" }, all.FilterMembers.Select(m => m.Caption));
            // Value members load an empty list, so expanding every level leaves each child
            // expanded with no children.
            Assert.All(all.FilterMembers, m => Assert.True(m.IsExpanded && m.FilterMembers.Count == 0));

            this.helper.ExpandHierarchy(all, false);
            Assert.False(all.IsExpanded);
            Assert.All(all.FilterMembers, m => Assert.False(m.IsExpanded));
        }

        [Fact]
        public void HierarchyChangedForcesOneMoreRefreshOnlyOnce()
        {
            this.Load();
            int results = 0;
            this.Source.ResultChanged += this.helper.HierarchyChanged;
            this.Source.ResultChanged += (s, e) => results++;
            this.Source.HierarchyExpansionMode = HierarchyExpansionMode.DeferredLayoutUpdate;

            this.Source.RefreshGrid();
            // One refresh giving two results means the helper's handler ran RefreshGrid again. Its
            // reset of the mode to Default goes with the single extra result that the next refresh
            // shows.
            Assert.Equal(2, results);
            Assert.Equal(HierarchyExpansionMode.Default, this.Source.HierarchyExpansionMode);

            this.Source.RefreshGrid();
            Assert.Equal(3, results);
        }

        [Fact]
        public void OnResultChangedTakesTheRecordsOfTheLastCell()
        {
            this.Load();
            this.Source.RefreshGrid();
            this.helper.OnResultChanged(this.Source, null);

            // No filter is committed, so every item passes. Cells run B, D, E by F, M, and the
            // last cell, E by M, holds only E1M.
            Assert.Equal(new[] { E1M }, this.helper.Data);
        }

        [Fact]
        public void PctTotalAggregatorDividesBySumOfBaseMeasure()
        {
            PctTotalAggregator aggregator = this.helper.GetPctTotalAggregator("Income");
            this.Load();
            IAggregateable ageGroup = this.Source.Cube.Measures["AgeGroup"];

            // AgeGroup sums to 2.5 + 12 + 3 + 1 + 7 = 25.5, and Income sums to 100 + 113 + 112 +
            // 86 + 95 = 506.
            Assert.Equal(25.5m / 506, aggregator.Evaluate(null, ageGroup, People).Result);
            // The only Person has Income left at zero, so the base sum is zero and the result is
            // 0.
            Assert.Equal(0m, aggregator.Evaluate(null, ageGroup, new[] { new Person { AgeGroup = 3 } }).Result);
        }

        [Fact]
        public void AverageAggregatorAveragesTheMeasure()
        {
            var aggregator = new AverageAggregator(this.Source, "Income");
            this.Load();
            IAggregateable income = this.Source.Cube.Measures["Income"];

            // (100 + 112) / 2 = 106. With no items the result is 0.
            Assert.Equal(106m, aggregator.Evaluate(null, income, new[] { D1M, B6M }).Result);
            Assert.Equal(0m, aggregator.Evaluate(null, income, new Person[0]).Result);
        }

        /// <summary>As PeopleGrid_Loaded: the items, then BirthDate in Filters.</summary>
        private void Load()
        {
            // The setter builds the cube that the Dimensions lookup below reads, so it must come
            // first.
            this.Source.ItemsSource = new ObservableCollection<Person>(People);
            this.Source.Filters.Add(this.Source.CreateFilterViewModel(this.Source.Cube.Dimensions["BirthDate"].Hierarchies.First()));
        }
    }
}

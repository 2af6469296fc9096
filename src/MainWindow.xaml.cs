namespace WpfApplication1
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using Infragistics.Controls.Grids;
    using Infragistics.Olap.Data;
    using Infragistics.Olap.FlatData;
    using System.Threading;
    using Infragistics.Olap;

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// All filter and expansion calls go through this helper, which also owns the
        /// FlatDataSource the grid is bound to.
        /// </summary>
        protected XAMPivotFilterHelper<Person> FilterHelper;

        // The helper's current event, the one ExpandHierarchy waits on.
        private ManualResetEvent _mre => this.FilterHelper._mre;

        public MainWindow()
        {
            InitializeComponent();

            // This must be created before the grid's Loaded handler runs, because that handler
            // assigns the data source through it.
            FilterHelper = new XAMPivotFilterHelper<Person>();
        }

        /************************************************************
         * For use with Sorting
         * *********************************************************/ 
        protected string SortGender(Person x)
        {
            return (x.Gender);
        }

        protected string SortTypeCode(Person x)
        {
            return (x.TypeCode);
        }
        /***********************************************************/ 

        /// <summary>
        /// This event is raised the first time the PivotGrid control is loaded
        /// </summary>
        /// <param name="sender">sender of event type System.Windows.FrameworkElement</param>
        /// <param name="e">event args</param>
        private void PeopleGrid_Loaded(object sender, RoutedEventArgs e)
        {

            // Load this event only once upon the opening of the window. 
            this.PeopleGrid.Loaded -= this.PeopleGrid_Loaded;

            // Get the PersonFlatDataSource from the window resources.
            this.FilterHelper.FlatDataSource = (FlatDataSource)this.FindResource("PersonFlatDataSource");
            this.PeopleGrid.DataSource = this.FilterHelper.FlatDataSource;

            // wire the XAMPivotGrid ResultChanged event to the FilterHelper class
            this.PeopleGrid.DataSource.ResultChanged += this.FilterHelper.HierarchyChanged;

            // Get the underlying data from the Person object.
            this.FilterHelper.FlatDataSource.ItemsSource = this.GetPeople();

            // Begin the deferral of the updating until after the the removal of hierarchies is complete. 
            this.PeopleGrid.DataSource.DeferredLayoutUpdate = true;

            // Clearing first ensures the BirthDate view model added below is the only entry in
            // Filters, so lookups by caption find it.
            if (this.PeopleGrid.DataSource.Filters.Count > 0)
            {
                this.PeopleGrid.DataSource.Filters.Clear();
            }

            // This takes the first hierarchy of the BirthDate dimension. Adding it to Filters is
            // what lets FilterBirthDate find "BirthDate" by caption.
            IFilterViewModel ivm = this.PeopleGrid.DataSource.CreateFilterViewModel(PeopleGrid.DataSource.Cube.Dimensions["BirthDate"].Hierarchies.First());
            this.PeopleGrid.DataSource.Filters.Add(ivm);

            // Get the Filters by hierarchy tags or xmla name
            this.FilterBirthDate();
            // FilterOption searches Filters, Rows and Columns only, and returns silently when no
            // caption matches. If AgeGroup is in none of those areas, this call changes nothing.
            this.FilterAgeGroup();

            IFilterViewModel f;
            // The XAML puts TypeCode on Rows and Gender on Columns, so both are found there. The
            // result is used without a null check, so the caption must match exactly.
            f = this.FilterHelper.GetFilterViewModel("TypeCode");
            f.LoadFilterMembersCompleted += (s, x) => _mre.Set();

            // Each top-level member is expanded recursively down to its leaves.
            foreach (IFilterMember filter in f.FilterMembers) this.FilterHelper.ExpandHierarchy(filter, true);

            f = this.FilterHelper.GetFilterViewModel("Gender");
            f.LoadFilterMembersCompleted += (s, x) => _mre.Set();

            foreach (IFilterMember filter in f.FilterMembers) this.FilterHelper.ExpandHierarchy(filter, true);

            // Deferral is switched off before RefreshGrid so that the refresh applies every queued
            // change in one layout pass.
            this.PeopleGrid.DataSource.DeferredLayoutUpdate = false;
            this.PeopleGrid.DataSource.RefreshGrid();
        }

        /// <summary>
        /// Creates an People flat data object that is used as the flat data source.
        /// </summary>
        /// <returns>People data collection</returns>
        public ObservableCollection<Person> GetPeople()
        {
            var People = new List<Person>
            {
                new Person
                {
                    
                    // The m suffix is required for a non-integer decimal literal. Whole numbers
                    // like 3 convert to decimal implicitly.
                    Gender = "M", TypeCode = "D", AgeGroup = 2.5m, BirthDate = "12/1/1988", Income = 100m
                },

                new Person
                {
                    Gender = "M", TypeCode = "B", AgeGroup = 3, BirthDate = "12/1/1988", Income = 112
                },

                new Person
                {
                    Gender = "M", TypeCode = "C", AgeGroup = 11, BirthDate = "12/1/1988", Income = 95
                },

                new Person
                {
                    Gender = "M", TypeCode = "A", AgeGroup = 7, BirthDate = "12/1/1988", Income = 130
                },

                new Person
                {
                    Gender = "F", TypeCode = "A", AgeGroup = 4.999999999m, BirthDate = "12/1/1988", Income = 113
                },

                new Person
                {
                    Gender = "F", TypeCode = "B", AgeGroup = 12, BirthDate = "12/1/1988", Income = 1
                },

                new Person
                {
                    Gender = "F", TypeCode = "D", AgeGroup = 1, BirthDate = "12/6/1988", Income = 115
                },

                new Person
                {
                    Gender = "F", TypeCode = "E", AgeGroup = 9.5m, BirthDate = "12/5/1988", Income = 86
                }
            };

            // Rows are sorted by Gender, then AgeGroup, then TypeCode. For example, the F rows
            // come out with ages 1, 4.999999999, 9.5, 12, ahead of all M rows.
            return new ObservableCollection<Person>(People.OrderBy(x => x.Gender).ThenBy(x => x.AgeGroup).ThenBy(x => x.TypeCode));
        }

        /// <summary>
        /// This selects every member captioned "All" in the BirthDate hierarchy. Members with other
        /// captions are left as they were.
        /// </summary>
        protected void FilterBirthDate()
        {
            this.FilterHelper.FilterOption("BirthDate", "All", true);
            this.FilterHelper.FlatDataSource.RefreshGrid();
        }

        /// <summary>
        /// The order matters. "All" is deselected first, then "12" and "1" are selected. Reversing
        /// it would have the "All" change override the picks.
        /// </summary>
        protected void FilterAgeGroup()
        {
            this.FilterHelper.FilterOption("AgeGroup", "All", false);
            this.FilterHelper.FilterOption("AgeGroup", "12", true);
            this.FilterHelper.FilterOption("AgeGroup", "1", true);
            this.FilterHelper.FlatDataSource.RefreshGrid();
        }

        private void PeopleGrid_CellDoubleClicked(object sender, PivotCellClickedEventArgs e)
        {

        }
    }

    /* DATA OBJECTS FROM STARTER CODE - DO NOT MAKE CHANGES */
    #region DataObjects

    public class Person
    {
        public string Gender { get; set; }

        public string TypeCode { get; set; }

        public decimal AgeGroup { get; set; }

        /// <summary>
        /// BirthDate is a string, so members group by exact text, not by date. "12/1/1988" and
        /// "12/01/1988" would be separate members.
        /// </summary>
        public string BirthDate { get; set; }

        public decimal Income { get; set; }

    }

    #endregion
}

// Stand-in for the pivot-grid library, which can't be had here: the view model, cube and
// result types that src/ calls, written from those callers.
namespace Infragistics.Olap.Data
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;

    public interface IAreaItemViewModel
    {
        string Caption { get; }
    }

    public interface IFilterViewModel : IAreaItemViewModel
    {
        /// <summary>Raised when an expand loads one of its members' children, and only then.</summary>
        event EventHandler LoadFilterMembersCompleted;

        IList<IFilterMember> FilterMembers { get; }

        /// <summary>Makes the current selection the filter on the hierarchy.</summary>
        void CommitChanges();
    }

    public interface IFilterMember
    {
        string Caption { get; }

        bool IsSelected { get; set; }

        bool IsExpanded { get; set; }

        /// <summary>Null until the member is first expanded.</summary>
        IList<IFilterMember> FilterMembers { get; }
    }

    /// <summary>
    /// An area of the data source. Read from XAML, it holds hierarchy unique names such as
    /// "[TypeCode].[TypeCode]" until the data source's items give their view models.
    /// </summary>
    [TypeConverter(typeof(AreaItemCollectionConverter))]
    public class AreaItemCollection : Collection<IAreaItemViewModel>
    {
        internal string[] HierarchyNames = new string[0];
    }

    public class AreaItemCollectionConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return new AreaItemCollection { HierarchyNames = ((string)value).Split(',').Select(n => n.Trim()).ToArray() };
        }
    }

    /// <summary>Built from the public properties of the items' type.</summary>
    public class Cube
    {
        internal Cube(Type itemType)
        {
            foreach (PropertyInfo property in itemType.GetProperties())
            {
                this.Dimensions[property.Name] = new Dimension(new Hierarchy(property));
                if (property.PropertyType == typeof(decimal))
                {
                    this.Measures[property.Name] = new Measure(property);
                }
            }
        }

        public Dictionary<string, Dimension> Dimensions { get; } = new Dictionary<string, Dimension>();

        public Dictionary<string, Measure> Measures { get; } = new Dictionary<string, Measure>();
    }

    public class Dimension
    {
        internal Dimension(Hierarchy hierarchy)
        {
            this.Hierarchies = new List<Hierarchy> { hierarchy };
        }

        public List<Hierarchy> Hierarchies { get; private set; }
    }

    public class Hierarchy
    {
        private readonly PropertyInfo _property;

        internal Hierarchy(PropertyInfo property)
        {
            this._property = property;
        }

        public string Name
        {
            get { return this._property.Name; }
        }

        internal object GetValue(object item)
        {
            return this._property.GetValue(item);
        }
    }

    public class Measure : IAggregateable
    {
        private readonly PropertyInfo _property;

        internal Measure(PropertyInfo property)
        {
            this._property = property;
        }

        public object GetValue(object item)
        {
            return this._property.GetValue(item);
        }
    }

    public class Result
    {
        internal Result(Cell[,] cells)
        {
            this.Cells = cells;
        }

        public Cell[,] Cells { get; private set; }
    }

    public class Cell
    {
        internal List<int> ItemsIndexes { get; } = new List<int>();
    }
}

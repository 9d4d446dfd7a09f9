/*
 * Defines the data-contract types for a multidimensional report and for the cube metadata it
 * refers to, along with plain connection-setting structs. MDReport holds a column axis and a row
 * axis of scales and a list of per-hierarchy filters. Its Save and Load methods map it to and from
 * a hand-written XML layout, in which each Load helper must leave the XmlReader on an exact node
 * for its caller's next ReadEndElement or Read. A filter value can be a HierFilter tree, where
 * each selected member may carry a nested HierFilter, or a period or date filter. Cube's nested
 * Dimension, Hierarchy, Level and Measure classes add themselves to their parent's list when
 * constructed, and the Find methods search those lists by unique name.
 */
namespace Velrotra.Smart
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.Xml;

    #region Hier Filter

    /*===========================================================================
    *
    *   class HierFilter
    *
    *==========================================================================*/

    /// <summary>
    ///    Hierarchy filter: the set of inforamtion about hierarchy members dedicated to the object.
    /// </summary>
    [DataContract]
    public class HierFilter : FilterValue
    {
        /// <summary>
        /// One selected member of a hierarchy filter, identified by UniqueName. ChildFilter lets a
        /// member carry a nested HierFilter, so a filter forms a tree that SaveHierFilter and
        /// LoadHierFilter walk recursively.
        /// </summary>
        [DataContract]
        public class Member
        {
            [DataMember]
            public readonly string UniqueName;
            /// <summary>
            /// EmitDefaultValue false omits this element when ChildFilter is null, so a leaf member
            /// serializes with only its UniqueName.
            /// </summary>
            [DataMember(EmitDefaultValue = false)]
            public HierFilter ChildFilter;


            /// <summary>
            ///     HierFilter.Member constructor initilizes UniqueName field.
            /// </summary>
            /// <param name="uName">Unique name of the dimension member.</param>
            internal Member(string uName)
            {
                // The constructor is internal, so code outside this assembly creates members only
                // through MemberList.Add.
                UniqueName = uName;
            }


            /// <summary>
            ///     Overrides basic function ToString().
            /// </summary>
            /// <returns>
            ///     Unique name of the member.
            /// </returns>
            public override string ToString()
            {
                return UniqueName;
            }
        }


        /// <summary>
        /// Serialized with each item as a Member element. Add never checks for duplicates, so the
        /// same unique name can appear twice, and IndexOf and Find then report the first one.
        /// </summary>
        [CollectionDataContract(ItemName = "Member")]
        public class MemberList: List<Member>
        {
            public void Add(string uName)
            {
                Add(new Member(uName));
            }

            /// <summary>
            /// Passing null for hierFilter gives the same result as Add(uName). LoadHierFilter
            /// relies on this for members that have no nested Filter element.
            /// </summary>
            public void Add(string uName, HierFilter hierFilter)
            {
                var m = new Member(uName);
                m.ChildFilter = hierFilter;
                Add(m);
            }

            /// <summary>
            /// Compares names with ordinal string equality and returns the first match's position
            /// or -1. For members "A", "B", "A", IndexOf("A") is 0 and IndexOf("C") is -1. This
            /// sits beside the inherited List.IndexOf(Member), which matches by reference instead.
            /// </summary>
            public int IndexOf(string uName)
            {
                return FindIndex(delegate(Member m)
                                 {
                                     return m.UniqueName == uName;
                                 });            
            }

            /// <summary>
            /// Returns null when no member has the name, so callers must check the result before
            /// using it.
            /// </summary>
            public Member Find(string uName)
            {
                var pos = IndexOf(uName);
                if (pos < 0)
                    return null;    
                return this[pos];   
            }
        }


        /// <summary>
        /// Set only by the constructors. SaveHierFilter writes it as "1" or "0", and LoadHierFilter
        /// treats only "1" as true.
        /// </summary>
        [DataMember]
        public readonly bool Excluding;

        /// <summary>
        /// May be null. SaveHierFilter then omits the LevelUName attribute, and loading returns
        /// null again because GetAttribute finds no attribute.
        /// </summary>
        [DataMember]
        public readonly string LevelUName;

        /// <summary>
        /// The reference is readonly, but the list itself is filled through Members.Add, for
        /// example by LoadHierFilter.
        /// </summary>
        [DataMember]
        public readonly MemberList Members = new MemberList();


        #region constructors
        /// <summary>
        /// Leaves LevelUName null, which is the same as passing null to the two-argument
        /// constructor.
        /// </summary>
        public HierFilter(bool excluding)
        {
            Excluding = excluding;
        }
        public HierFilter(bool excluding, string levelUName)
        {
            Excluding = excluding;
            LevelUName = levelUName;
        }
        #endregion
    }



    #endregion



    #region Filter Value
    /*===========================================================================
    *
    *   class FilterValueSet
    *
    *==========================================================================*/

    /// <summary>
    ///     Генерирует набор FilterValue для фильтрации набора данных.
    /// </summary>
    [CollectionDataContract(ItemName = "Filter", KeyName = "Hierarchy", ValueName = "Value")]
    [KnownType(typeof(HierFilter))]
    [KnownType(typeof(PeriodFilter))]
    [KnownType(typeof(DateFilter))]
    public class FilterValueSet : Dictionary<string, FilterValue>
    {
        /// <summary>
        ///     Initalizes a new instance of the FilterValueSet object.
        /// </summary>
        public FilterValueSet()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the FilterValueSet object by using as
        ///     items filterSet object.
        /// </summary>
        /// <param name="filterSet"></param>
        public FilterValueSet( FilterValueSet filterSet ) : base( filterSet )
        {
        }
    }
    #endregion Filter Value


    #region MdReport

    /*===========================================================================
     *
     *   Class MDReport
     *
     *==========================================================================*/
    [DataContract(IsReference = false)]
    public class MDReport
    {
        #region Inner Classes
        /// <summary>
        /// Base for everything placed on an axis. UniqueName is the only identity used by the Axis
        /// lookups and by the UName attribute in the XML.
        /// </summary>
        [DataContract]
        public class AxisScale
        {
            [DataMember]
            public readonly string UniqueName;

            public AxisScale(string uName)
            {
                UniqueName = uName;
            }

            public override string ToString()
            {
                return UniqueName;
            }
        }

        /// <summary>
        /// A hierarchy level placed on an axis. NoTotals is fixed at construction because the field
        /// is readonly.
        /// </summary>
        [DataContract]
        public class AxisHierLevel: AxisScale
        {
            /// <summary>
            /// Order 2 places NoTotals after the inherited UniqueName in the serialized data.
            /// </summary>
            [DataMember(Order=2)]
            public readonly bool NoTotals;

            public AxisHierLevel(Cube.Level level, bool noTotals)
                : base(level.UniqueName)
            {
                NoTotals = noTotals;
            }

            public AxisHierLevel(string uName, bool noTotals) : base(uName)
            {
                NoTotals = noTotals;
            }

        }

        /// <summary>
        /// An attribute hierarchy placed on an axis. Unlike AxisHierLevel, its NoTotals is a
        /// settable property, so it can change after the scale is added.
        /// </summary>
        [DataContract]
        public class AxisAttribute: AxisScale
        {

            [DataMember(Order=2)]
            public bool NoTotals { get; set; }

            public AxisAttribute(Cube.Hierarchy hier, bool noTotals)
                : base(hier.UniqueName)
            {
                NoTotals = noTotals;
            }

            public AxisAttribute(string uName, bool noTotals) : base(uName)
            {
                NoTotals = noTotals;
            }

        }

        /// <summary>
        /// Carries nothing beyond UniqueName. SaveAxis writes any scale that is neither a level nor
        /// an attribute as a Measure element, so it loads back as AxisMeasure.
        /// </summary>
        [DataContract]
        public class AxisMeasure: AxisScale
        {
            public AxisMeasure(Cube.Measure measure) : base(measure.UniqueName)
            {
            }

            public AxisMeasure(string uName) : base(uName)
            {
            }

        }

        /// <summary>
        /// Ordered list of scales. The KnownType attributes let DataContractSerializer read the
        /// three derived scale types back from the Scale items.
        /// </summary>
        [CollectionDataContract(ItemName = "Scale", IsReference = false)]
        [KnownType(typeof (AxisMeasure)), KnownType(typeof (AxisHierLevel)), KnownType(typeof (AxisAttribute))]
        public class Axis: List<AxisScale>
        {
            /// <summary>
            /// Each Add helper reads UniqueName from the cube object, so the argument must not be
            /// null.
            /// </summary>
            public void AddLevel(Cube.Level level, bool noTotals)
            {
                Add(new AxisHierLevel(level, noTotals));
            }

            public void AddAttribute(Cube.Hierarchy hier, bool noTotals)
            {
                Add(new AxisAttribute(hier, noTotals));
            }

            public void AddMeasure(Cube.Measure measure)
            {
                Add(new AxisMeasure(measure));
            }


            /// <summary>
            /// Ordinal match on UniqueName, returning the first position or -1, whatever the
            /// scale's type.
            /// </summary>
            public int IndexOf(string uName)
            {
                return FindIndex(delegate(AxisScale s)
                                 {
                                     return s.UniqueName == uName;
                                 });
            }

            public AxisScale Find(string uName)
            {
                var pos = IndexOf(uName);
                if (pos < 0)
                    return null;
                return this[pos];
            }

            /// <summary>
            /// Returns null both when no scale has the name and when the first scale with that name
            /// is of another type. Because IndexOf stops at the first match, a later AxisAttribute
            /// with the same name is never found. FindLevel and FindMeasure behave the same way.
            /// </summary>
            public AxisAttribute FindAttribute(Cube.Hierarchy hier)
            {
                var pos = IndexOf(hier.UniqueName);
                if (pos < 0)
                    return null;
                return this[pos] as AxisAttribute;
            }

            public AxisHierLevel FindLevel(Cube.Level level)
            {
                var pos = IndexOf(level.UniqueName);
                if (pos < 0)
                    return null;
                return this[pos] as AxisHierLevel;
            }

            public AxisMeasure FindMeasure(Cube.Measure measure)
            {
                var pos = IndexOf(measure.UniqueName);
                if (pos < 0)
                    return null;
                return this[pos] as AxisMeasure;
            }

        }


        /// <summary>
        /// The report's filter slot for one hierarchy. A null Value means no current value, and
        /// EmitDefaultValue false then omits it from serialized data.
        /// </summary>
        [DataContract(IsReference = false)]
        [KnownType(typeof (PeriodFilter)), KnownType(typeof (DateFilter)), KnownType(typeof (HierFilter))]
        public class Filter
        {
            [DataMember]
            public readonly string HierUniqueName;

            /// <summary>
            /// SaveFilters writes AskAlways only when true. LoadFilters treats only "1" as true, so
            /// a missing attribute loads as false.
            /// </summary>
            [DataMember]
            public bool AskAlways;

            /// <summary>
            /// The KnownType attributes on this class let Value deserialize as HierFilter,
            /// PeriodFilter or DateFilter.
            /// </summary>
            [DataMember(EmitDefaultValue = false)]
            public FilterValue Value; // current filter value


            public Filter(string hierUniqueName)
            {
                HierUniqueName = hierUniqueName;
            }

            public Filter(Cube.Hierarchy hier)
            {
                HierUniqueName = hier.UniqueName;
            }

            public override string ToString()
            {
                return HierUniqueName;
            }
        }

        /// <summary>
        /// IndexOf returns the first filter whose HierUniqueName matches, or -1.
        /// </summary>
        [CollectionDataContract(ItemName = "Filter", IsReference = false)]
        public class FilterList: List<Filter>
        {
            public int IndexOf( string hierUniqueName )
            {
                return FindIndex(delegate(Filter f)
                        { return f.HierUniqueName == hierUniqueName; });
            }
        }
        #endregion

        /// <summary>
        /// The axes and the filter list are readonly references, so Clear and Load refill the same
        /// list objects rather than replacing them.
        /// </summary>
        [DataMember] public readonly Axis ColAxis = new Axis();
        [DataMember] public String CubeName;
        [DataMember] public readonly Axis RowAxis = new Axis();

        [DataMember] public String Title;
        [DataMember] public readonly FilterList Filters = new FilterList();
        
        #region Methods

        /// <summary>
        /// CubeName and Title are not reset here. Load sets both from the root's attributes right
        /// after calling Clear.
        /// </summary>
        public void Clear()
        {
            ColAxis.Clear();
            RowAxis.Clear();
            Filters.Clear();
        }

        /// <summary>
        /// Precondition: the reader is on a non-empty axis start element. Example: for
        /// &lt;ColAxis&gt;&lt;HierLevel UName="x" NoTotals="1"/&gt;&lt;Measure
        /// UName="m"/&gt;&lt;/ColAxis&gt;, this adds an AxisHierLevel with NoTotals true and then
        /// an AxisMeasure.
        /// </summary>
        private void LoadAxis(Axis axis, XmlReader reader)
        {
            reader.ReadStartElement();
            reader.MoveToContent();
            while (reader.IsStartElement())
            {
                // Only the exact value "1" sets NoTotals, so a missing attribute or "true" both
                // give false.
                if (reader.IsStartElement("HierLevel"))
                    axis.Add(new AxisHierLevel(reader.GetAttribute("UName"), reader.GetAttribute("NoTotals") == "1"));
                else if (reader.IsStartElement("AttrHierarchy"))
                    axis.Add(new AxisAttribute(reader.GetAttribute("UName"), reader.GetAttribute("NoTotals") == "1"));
                else if (reader.IsStartElement("Measure"))
                    axis.Add(new AxisMeasure(reader.GetAttribute("UName")));
                // Skip consumes the whole child element, so elements with unknown names are
                // dropped. The loop ends on the axis end element, which the caller consumes with
                // ReadEndElement.
                reader.Skip();
                reader.MoveToContent();
            }
        }

        /// <summary>
        /// Precondition: the reader is on a Filter start element. Members are read in document
        /// order, and each member's nested Filter is loaded by a recursive call.
        /// </summary>
        private HierFilter LoadHierFilter(XmlReader reader)
        {
            var hierFilter = new HierFilter(reader.GetAttribute("Excluding") == "1", reader.GetAttribute("LevelUName"));
            if (reader.ReadToDescendant("Member"))
            {
                do
                {
                    var uname = reader.GetAttribute("UName");
                    HierFilter childFilter = null;
                    // Searches only inside the current Member, so a Filter belonging to a later
                    // member is not picked up here.
                    if (reader.ReadToDescendant("Filter"))
                    {
                        childFilter = LoadHierFilter(reader);
                        // Steps over any further Filter siblings, so only the first nested filter
                        // of a member is kept. This leaves the reader at the member's end, so
                        // ReadToNextSibling("Member") continues at the right level.
                        while (reader.ReadToNextSibling("Filter")) 
                            ;
                    }
                    hierFilter.Members.Add(uname, childFilter);
                } while (reader.ReadToNextSibling("Member"));
            }
            // The reader is now on the Filter's end element, or still on its start if the element
            // is empty. LoadFilters calls Read next to step past it.
            return hierFilter;
        }


        /// <summary>
        /// An empty PeriodFilter element yields null. Otherwise StartDate must come before EndDate,
        /// because ReadElementContentAsDateTime throws when the element name does not match or the
        /// text is not a valid date.
        /// </summary>
        private PeriodFilter LoadPeriodFilter(XmlReader reader)
        {
            if (reader.IsEmptyElement)
                return null;
            reader.ReadStartElement();
            reader.MoveToContent();
            var start = reader.ReadElementContentAsDateTime("StartDate", "");
            reader.MoveToContent();
            var end = reader.ReadElementContentAsDateTime("EndDate", "");
            // Leaves the reader on the PeriodFilter end element for the caller's Read.
            reader.MoveToContent();
            return new PeriodFilter(start, end);
        }


        /// <summary>
        /// Precondition: the reader is on a non-empty Filters start element. Each Hierarchy child
        /// becomes one Filter. The method ends on the Filters end element, which Load then consumes
        /// with ReadEndElement.
        /// </summary>
        private void LoadFilters(XmlReader reader)
        {
            if (reader.ReadToDescendant("Hierarchy"))
            {
                do
                {
                    string uName = reader.GetAttribute("UName");
                    bool askAlways = reader.GetAttribute("AskAlways") == "1";
                    var filter = new Filter(uName);
                    filter.AskAlways = askAlways;
                    // An empty Hierarchy element keeps Value null but is still added to Filters.
                    if (!reader.IsEmptyElement)
                    {
                        reader.ReadStartElement();
                        reader.MoveToContent();
                        if (reader.IsStartElement())
                        {
                            // Only the first child element decides the value. If its name is
                            // unrecognised, no case runs and the loop below skips it.
                            switch (reader.Name)
                            {
                                case "Filter":
                                    filter.Value = LoadHierFilter(reader);
                                    reader.Read();
                                    break;
                                case "PeriodFilter":
                                    filter.Value = LoadPeriodFilter(reader);
                                    reader.Read();
                                    break;
                                case "DateFilter":
                                    // ReadElementContentAsDateTime consumes the whole DateFilter
                                    // element, so no extra Read is needed here, unlike the other
                                    // two cases.
                                    filter.Value = new DateFilter(reader.ReadElementContentAsDateTime());
                                    break;
                            }
                            reader.MoveToContent();
                            // Skips any remaining child elements, so the reader reaches the
                            // Hierarchy end element before ReadToNextSibling moves on.
                            while (reader.IsStartElement())
                            {
                                reader.Skip();
                                reader.MoveToContent();
                            }
                        }
                    }
                    // Every Hierarchy element is added, including ones whose value was missing or
                    // unrecognised.
                    Filters.Add(filter);
                }
                while (reader.ReadToNextSibling("Hierarchy"));
            }
        }

        /// <summary>
        /// Returns false and changes nothing when the first content element is not MDReport.
        /// Otherwise it clears the report, fills it, and returns true. Child sections may appear in
        /// any order, and unknown ones are skipped.
        /// </summary>
        public bool Load(XmlReader reader)
        {
            reader.MoveToContent();
            if (reader.IsStartElement("MDReport"))
            {
                Clear();
                CubeName = reader.GetAttribute("CubeName");
                Title = reader.GetAttribute("Title");
                // An empty root is consumed and the report stays cleared, with no axes or filters.
                if (reader.IsEmptyElement)
                {
                    reader.ReadStartElement();
                    return true;
                }
                reader.ReadStartElement();
                reader.MoveToContent();
                while (reader.IsStartElement())
                {
                    // An empty ColAxis, RowAxis or Filters element falls through to Skip, because
                    // LoadAxis and LoadFilters require content to read.
                    if (reader.IsStartElement("ColAxis") && !reader.IsEmptyElement)
                    {
                        LoadAxis(ColAxis, reader);
                        reader.ReadEndElement();
                    }
                    else if (reader.IsStartElement("RowAxis") && !reader.IsEmptyElement)
                    {
                        LoadAxis(RowAxis, reader);
                        reader.ReadEndElement();
                    }
                    else if (reader.IsStartElement("Filters") && !reader.IsEmptyElement)
                    {
                        LoadFilters(reader);
                        reader.ReadEndElement();
                    }
                    else
                        reader.Skip();
                    reader.MoveToContent();
                }
                // Consumes the MDReport end element, so the reader stops right after one report.
                reader.ReadEndElement();
                return true;
            }
            return false;
        }

        /// <summary>
        /// With the default XmlReader settings, disposing the reader does not close the stream, so
        /// the caller still owns it.
        /// </summary>
        public bool Load(Stream stream)
        {
            using (var reader = XmlReader.Create(stream))
            {
                return Load(reader);
            }
        }


        // metod for writing axis in Xml
        private void SaveAxis(Axis axis, XmlWriter writer)
        {
            // Writes one element per scale. The element name depends on the scale's runtime type,
            // and NoTotals is written only when true, matching LoadAxis's defaults.
            foreach (var scale in axis)
            {
                var at = scale as AxisAttribute;
                var hl = scale as AxisHierLevel;

                // 1. tag
                if (hl != null)
                    writer.WriteStartElement("HierLevel");
                else if (at != null)
                    writer.WriteStartElement("AttrHierarchy");
                else
                    writer.WriteStartElement("Measure");
                // In the NoTotals check below, && binds tighter than ||, so the attribute is
                // written when either a level or an attribute scale has NoTotals set.
                writer.WriteAttributeString("UName", scale.UniqueName);
                // 3. write attribute No totals if exist
                if (hl != null && hl.NoTotals || at != null && at.NoTotals)
                    writer.WriteAttributeString("NoTotals", "1");
                writer.WriteEndElement();
            }
        }

        // method for writing hierfilter in Xml
        private void SaveHierFilter(HierFilter hierFilter, XmlWriter writer)
        {
            // Mirrors LoadHierFilter: Excluding is always written as "1" or "0", and LevelUName
            // only when it is not null.
            writer.WriteStartElement("Filter");
            writer.WriteAttributeString("Excluding", hierFilter.Excluding ? "1" : "0");
            if (hierFilter.LevelUName != null)
                writer.WriteAttributeString("LevelUName", hierFilter.LevelUName);
            foreach (var member in hierFilter.Members)
            {
                writer.WriteStartElement("Member");
                writer.WriteAttributeString("UName", member.UniqueName);
                // Recursing here nests the child Filter inside its Member element, which is the
                // position LoadHierFilter searches with ReadToDescendant.
                if (member.ChildFilter != null)
                    SaveHierFilter(member.ChildFilter, writer);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        // method for writing periodfilter in Xml
        private void SavePeriodFilter(PeriodFilter filter, XmlWriter writer)
        {
            writer.WriteStartElement("PeriodFilter");
            writer.WriteStartElement("StartDate");
            // WriteValue writes the DateTime in xs:dateTime form, which
            // ReadElementContentAsDateTime parses back when loading.
            writer.WriteValue(filter.StartDate);
            writer.WriteEndElement();
            writer.WriteStartElement("EndDate");
            writer.WriteValue(filter.EndDate);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        // method for filter writing in Xml
        private void SaveFilters(XmlWriter writer)
        {
            // Writes one Hierarchy element per filter, in list order, with AskAlways written only
            // when true.
            foreach (var filter in Filters)
            {
                writer.WriteStartElement("Hierarchy");
                writer.WriteAttributeString("UName", filter.HierUniqueName);
                if (filter.AskAlways)
                    writer.WriteAttributeString("AskAlways", "1");
                // A Value of any type other than the three below writes no child element, so it
                // loads back as null.
                if (filter.Value != null)
                {
                    // 1. if filter is hierfilter
                    if (filter.Value is HierFilter)
                        SaveHierFilter(filter.Value as HierFilter, writer);
                    // 2. if filter is periodfilter
                    var perFilt = filter.Value as PeriodFilter;
                    // Only one of the three type checks can match a given value object.
                    if (perFilt != null)
                        SavePeriodFilter(perFilt, writer);
                    // 3. if filter datefiltrers
                    var dateFilt = filter.Value as DateFilter;
                    if (dateFilt != null)
                    {
                        writer.WriteStartElement("DateFilter");
                        // Written as the element's text, matching the parameterless
                        // ReadElementContentAsDateTime call in LoadFilters.
                        writer.WriteValue(dateFilt.Date);
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Always writes ColAxis, RowAxis and Filters in this order, even when they are empty. Load
        /// then skips the empty ones and leaves those lists empty.
        /// </summary>
        public void Save(XmlWriter writer)
        {
            writer.WriteStartDocument();
            writer.WriteStartElement("MDReport");
            writer.WriteAttributeString("CubeName", CubeName);
            writer.WriteAttributeString("Title", Title);
            writer.WriteStartElement("ColAxis");
            SaveAxis(ColAxis, writer);
            writer.WriteEndElement();
            writer.WriteStartElement("RowAxis");
            SaveAxis(RowAxis, writer);
            writer.WriteEndElement();
            writer.WriteStartElement("Filters");
            SaveFilters(writer);
            writer.WriteEndElement();
            writer.WriteEndDocument();
        }

        /// <summary>
        /// With the default XmlWriter settings, disposing the writer flushes output but does not
        /// close the stream.
        /// </summary>
        public void Save(Stream stream)
        {
            using (var writer = XmlWriter.Create(stream))
            {
                Save(writer);
            }
        }

        #region Xml
        /// <summary>
        /// The getter serializes through Save into a string, and the setter parses through Load.
        /// The setter ignores Load's result, so text whose root is not MDReport leaves the report
        /// unchanged.
        /// </summary>
        public string Xml
        {
            get
            {
                var sb = new System.Text.StringBuilder();
                using (var writer = XmlWriter.Create( sb ))
                {
                    Save(writer);
                }
                return sb.ToString();
            }
            set
            {
                using ( TextReader tr = new StringReader( value ) )
                using ( var reader = XmlReader.Create( tr ) )
                {
                    Load(reader);
                }
            }
        }
        #endregion
        #endregion
    };
    #endregion MDReport



    #region Cube Description

    /*===========================================================================
    *
    *   class Cube
    *
    *==========================================================================*/

    /// <summary>
    ///     Represents a cube in TeraMax DW.
    /// </summary>
    [DataContract(IsReference = true)]
    public class Cube
    {
        /// <summary>
        /// Common name fields for cube objects. IsReference true makes DataContractSerializer keep
        /// shared instances and the parent back-references below, which form reference cycles.
        /// </summary>
        [DataContract(IsReference = true)]
        public class NamedItem
        {
            [DataMember] public string Caption;

            [DataMember] public string Name;

            [DataMember] public string UniqueName;

            public override string ToString()
            {
                return UniqueName;
            }
        }


        [DataContract(IsReference = true)]
        public class Measure: NamedItem
        {
            /// <summary>
            /// Back-reference to the owning cube. It is readonly, so a measure cannot move to
            /// another cube after construction.
            /// </summary>
            [DataMember] public readonly Cube ParentCube;
            [DataMember] public bool Hidden;

            /// <summary>
            /// The constructor adds the measure to parent.Measures, so callers must not add it
            /// again, or it would appear twice. A null parent throws NullReferenceException.
            /// </summary>
            public Measure(Cube parent)
            {
                ParentCube = parent;
                parent.Measures.Add(this);
            }
        }


        /// <summary>
        /// Stored per hierarchy in Hierarchy.HierType.
        /// </summary>
        public enum HierType
        {
            AttrHierarchy,
            UserHierarchy,
            ParentChildHierarchy,
        }

        /// <summary>
        /// Stored per hierarchy in Hierarchy.FilterType.
        /// </summary>
        public enum HierFilterType
        {
            Hierarchy,
            DatePeriod,
            Date
        }

        /// <summary>
        /// A level of a hierarchy, with LevelNum as its number and LevelAll as a flag. ParentHier
        /// links it back to its owning hierarchy.
        /// </summary>
        [DataContract(IsReference = true)]
        public class Level : NamedItem
        {
            [DataMember] public bool LevelAll;
            [DataMember] public int LevelNum;
            [DataMember] public readonly Hierarchy ParentHier;

            /// <summary>
            /// Registers the level in parent.Levels, so levels appear in the order they are
            /// constructed.
            /// </summary>
            public Level(Hierarchy parent)
            {
                ParentHier = parent;
                parent.Levels.Add(this);
            }

        }

        /// <summary>
        /// Owns its Levels, which Level constructors fill, and links back to its dimension through
        /// ParentDim.
        /// </summary>
        [DataContract(IsReference = true)]
        public class Hierarchy: NamedItem
        {
            [DataMember] public readonly List<Level> Levels = new List<Level>();
            [DataMember] public HierType HierType;
            [DataMember] public bool Hidden;
            [DataMember] public HierFilterType FilterType;
            [DataMember] public readonly Dimension ParentDim;

            /// <summary>
            /// Registers itself in parent.Hierarchies, the list that FindHierarchy and FindLevel
            /// search.
            /// </summary>
            public Hierarchy(Dimension parent)
            {
                ParentDim = parent;
                parent.Hierarchies.Add(this);
            }
        }

        [DataContract(IsReference = true)]
        public class Dimension : NamedItem
        {
            [DataMember] public readonly List<Hierarchy> Hierarchies = new List<Hierarchy>();
            [DataMember] public bool Hidden;
            [DataMember] public readonly Cube ParentCube;

            /// <summary>
            /// Registers itself in parent.Dimensions, so building a dimension is enough to make it
            /// searchable from the cube.
            /// </summary>
            public Dimension(Cube parent)
            {
                ParentCube = parent;
                parent.Dimensions.Add(this);
            }
        }

        #region Cannot delete references !!!
        /// <summary>
        /// Filled by the Dimension and Measure constructors rather than by direct Add calls.
        /// </summary>
        [DataMember]
        public readonly List<Dimension> Dimensions = new List<Dimension>();

        [DataMember]
        public readonly List<Measure> Measures = new List<Measure>();
        #endregion

        [DataMember] public string Name;

        // further low-level methods of this class
        public Hierarchy FindHierarchy(string uName)
        {

            // Linear search over every dimension's hierarchies, returning the first exact match or
            // null.
            foreach (var dim in Dimensions)
                foreach (var hier in dim.Hierarchies)
                    if (hier.UniqueName == uName)
                        return hier;
            return null;
        }

        public Level FindLevel(string uName)
        {
            // Searches levels in dimension, hierarchy and level order and returns the first one
            // whose UniqueName matches, or null.
            foreach (var dim in Dimensions)
                foreach (var hier in dim.Hierarchies)
                    foreach (var lev in hier.Levels)
                        if (lev.UniqueName == uName)
                            return lev;
            return null;
        }

        public Measure FindMeasure(string uName)
        {
            // List.Find returns null when no measure has the name.
            return Measures.Find(delegate(Measure m)
                                 {
                                     return m.UniqueName == uName;
                                 });
        }
    };

    #endregion Cube



    #region CubeMember

    /*===========================================================================
    *
    *   class CubeMember
    *
    *==========================================================================*/

    /// <summary>
    ///     Represents a dimension member.
    /// </summary>
    [DataContract(IsReference = true)]
    public class CubeMember : Cube.NamedItem
    {
        /// <summary>
        /// A level number for the member, stored beside the inherited Caption, Name and UniqueName
        /// fields.
        /// </summary>
        [DataMember] public int LevelNum;
    };
    #endregion CubeMember




    #region Connection Settings

    /*===========================================================================
     *
     *  Connection Settings
     *
     *===========================================================================*/
    public struct ProxySettings
    {
        /// <summary>
        /// A struct, so default(ProxySettings) leaves Address, Login and Password null. The bool
        /// constructor exists to fill them.
        /// </summary>
        public ProxyType Type;
        public string Address;
        public int Port;
        public string Login;
        public string Password;

        /// <summary>
        /// Fills every field so no string is left null; with noProxy false a custom proxy is chosen
        /// with an empty address and port 0, to be set later.
        /// </summary>
        public ProxySettings(bool noProxy)
        {
            Type = noProxy ? ProxyType.None : ProxyType.Custom;
            Address = "";
            Port = 0;
            Login = "";
            Password = "";
        }

        /// <summary>
        /// Stores each argument as given, with no validation, so nulls or a zero port are kept
        /// unchanged.
        /// </summary>
        public ProxySettings(ProxyType type, string address, int port, string login, string pwd)
        {
            Type = type;
            Address = address;
            Port = port;
            Login = login;
            Password = pwd;
        }
    }

    /// <summary>
    /// A value type that holds ProxySettings inline, so copying ConnectParams also copies the proxy
    /// fields.
    /// </summary>
    public struct ConnectParams
    {
        public string Login;
        public string PwdHash;
        public string ServerName;
        public int ServerPort;
        public bool UseSSL;
        public ProxySettings ProxySett;

        public ConnectParams(string login, string pwdHash, string serverName, int serverPort, bool useSSL,
                             ProxySettings proxySett)
        {
            // Stores the arguments unchanged. PwdHash keeps whatever string the caller passes.
            Login = login;
            PwdHash = pwdHash;
            ServerName = serverName;
            ServerPort = serverPort;
            UseSSL = useSSL;
            ProxySett = proxySett;
        }
    }
    #endregion Connection Settings
}

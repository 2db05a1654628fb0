/*
 * Drives the public surface of ParamObject through the Fixtures classes. It covers listing params
 * and reading or setting them by index, by name as text and by name as objects. It also covers
 * constraint metadata and legal values, defaults, validation, param-by-param comparison to XML,
 * change notification with veto and nesting, and the report member list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Xunit;

namespace ParamObj.Tests
{
    public class ParamAccessTests
    {
        [Fact]
        public void ParamsAreListedReadAndSetByIndex()
        {
            Settings s = new Settings();
            // Report-only and persist-only members are not counted; the AccessOnly Display is.
            Assert.Equal(12, s.GetParamCount());
            Assert.Equal(new object[] { "Count", "Ratio", "Mode", "Child", "Items", "Names", "Gain", "Level", "Colour", "Note", "Scale", "Display" }, s.ListParamNames().ToArray());
            Assert.Equal(12, s.GetPersistableParamCount());

            int gain = s.GetParamIndex("Gain");
            Assert.Equal("Gain", s.GetParamName(gain));
            Assert.Equal(typeof(int), s.GetParamType(gain));
            // A string is accepted for an int param and converted; 25 is five steps of 5 above 0,
            // so the Step allows it.
            Assert.True(s.SetParamValue(gain, "25"));
            Assert.Equal(25, s.GetParamValue(gain));
            Assert.True(s.SetParamValue(s.GetParamIndex("Count"), 4));
            Assert.Equal(4, s.Count);
            // A [PersistOnly] member has no param index.
            Assert.Equal(-1, s.GetParamIndex("Secret"));
        }

        [Fact]
        public void ParamsAreReadAndSetByNameAsText()
        {
            Mapped s = new Mapped();
            Assert.True(s.SetStringByName("Gain", "15"));
            // Name lookup ignores case.
            Assert.Equal("15", s.GetStringByName("gain"));
            // Enum text is matched ignoring case: "on" gives Mode.On.
            Assert.True(s.SetStringByName("Mode", "on"));
            Assert.Equal(Mode.On, s.Mode);
            // A dotted path reaches a member of the nested Child.
            Assert.True(s.SetStringByName("Child.Gain", "20"));
            Assert.Equal("20", s.GetStringByName("Child.Gain"));
            // A bracketed index addresses one element of a list.
            Assert.True(s.SetStringByName("Items[1]", "9"));
            Assert.Equal("9", s.GetStringByName("Items[1]"));
            // A whole list is set and read as tab-separated text.
            Assert.True(s.SetStringByName("Items", "4\t5"));
            Assert.Equal("4\t5", s.GetStringByName("Items"));
            Assert.True(s.SetStringByName("Names[0]", "z"));
            // An array joins the same way; an empty element leaves a trailing tab, as the next
            // check shows.
            Assert.Equal("z\tb", s.GetStringByName("Names"));
            s.Names[1] = "";
            Assert.Equal("z\t", s.GetStringByName("Names"));
            s.Items.Clear();
            Assert.True(s.SetStringByName("Items", "6\t7"));
            // Setting from text replaces the contents exactly, whatever the list held before.
            Assert.Equal(new List<int> { 6, 7 }, s.Items);
            // For a dictionary, the part after the dot is an entry key.
            Assert.True(s.SetStringByName("Map.key", "other"));
            Assert.Equal("other", s.GetStringByName("Map.key"));
            // Unparseable text and unknown names return false rather than throwing.
            Assert.False(s.SetStringByName("Count", "many"));
            Assert.False(s.SetStringByName("Missing", "1"));
        }

        [Fact]
        public void ParamsAreReadAndSetByNameAsObjects()
        {
            Settings s = new Settings();
            Assert.True(s.SetByName("Count", 4));
            Assert.Equal(4, s.GetByName("Count"));
            Assert.True(s.SetByName("Gain", 30));
            Assert.Equal(30, s.GetByName("Gain"));
            s.Child.Label = "inner";
            Assert.Equal("inner", s.GetByName("Child.Label"));
            // The same array instance comes back, not a copy.
            Assert.Same(s.Names, s.GetByName("Names"));
            Device d = new Device();
            Assert.Null(d.GetByName("Picture"));
            Assert.Null(d.GetByName("Frame"));
            Assert.False(s.SetByName("Missing", 1));
            // An unknown name gives null, the same as a null member.
            Assert.Null(s.GetByName("Missing"));
        }

        [Fact]
        public void ConstrainedParamsListTheirLegalValuesAndDefaults()
        {
            Settings s = new Settings();
            int gain = s.GetParamIndex("Gain"), level = s.GetParamIndex("Level");
            int colour = s.GetParamIndex("Colour"), note = s.GetParamIndex("Note");
            // The constraint class wrapping a param, or null for a plain member.
            Assert.Equal(typeof(Step), s.GetSpecialParamType(gain));
            Assert.Equal(typeof(Range), s.GetSpecialParamType(level));
            Assert.Equal(typeof(Discrete), s.GetSpecialParamType(colour));
            Assert.Equal(typeof(Any), s.GetSpecialParamType(note));
            Assert.Null(s.GetSpecialParamType(s.GetParamIndex("Count")));
            // Gain has (100 − 0) / 5 + 1 = 21 values, inclusive Level 0..10 has 11, Colour lists
            // 3, and Any lists none.
            Assert.Equal(new[] { 21, 11, 3, 0 }, new[] { s.GetNumLegalValues(gain), s.GetNumLegalValues(level), s.GetNumLegalValues(colour), s.GetNumLegalValues(note) });

            object value = null;
            // Index 3 is 0 + 3 × 5 = 15.
            Assert.True(s.GetLegalValue(gain, 3, ref value));
            Assert.Equal(15, value);
            Assert.True(s.GetLegalValue(level, 10, ref value));
            Assert.Equal(10, value);
            Assert.True(s.GetLegalValue(colour, 1, ref value));
            Assert.Equal("green", value);
            // Valid indices for Gain run 0 to 20, so 21 fails.
            Assert.False(s.GetLegalValue(gain, 21, ref value));
            Assert.Equal(3, s.GetLegalValueIndex(gain, 15));
            // 15 maps back to index 3; 12 lies between steps, so -1.
            Assert.Equal(-1, s.GetLegalValueIndex(gain, 12));
            Device d = new Device();
            // (30 − 10) / 10 = 2.
            Assert.Equal(2, d.GetLegalValueIndex(d.GetParamIndex("Port"), 30u));
            // For a Step, the info runs: constraint class, value type, name, then 10 and 10, then
            // minimum 0, maximum 100 and step 5. A plain member stops after its current value.
            Assert.Equal(new object[] { typeof(Step), typeof(int), "Gain", 10, 10, 0, 100, 5 }, s.GetParamInfo(gain).ToArray());
            Assert.Equal(new object[] { null, typeof(int), "Count", 1 }, s.GetParamInfo(s.GetParamIndex("Count")).ToArray());

            s.Gain = 50;
            Assert.True(s.SetItemDefault(gain));
            Assert.Equal(10, s.Gain);
            // Only constrained params have a default to restore.
            Assert.False(s.SetItemDefault(s.GetParamIndex("Count")));
            s.Gain = 50;
            s.Level = 1;
            s.Colour = "blue";
            s.Child.Gain = 40;
            s.SetAllDefault();
            // Every constrained param returns to its default, including Gain inside the nested
            // Child.
            Assert.Equal(new object[] { 10, 5, "red", 10 }, new object[] { s.Gain, s.Level, s.Colour, s.Child.Gain });
        }

        [Fact]
        public void SetOutsideAConstraintThrowsTheResourceMessage()
        {
            Settings s = new Settings();
            // The message text is expected exactly as written, including its spacing.
            Assert.Equal("Value 12 not valid.  Should be value in range [0 - 100]between in step 5",
                Assert.Throws<ArgumentOutOfRangeException>(() => s.Gain = 12).Message);
            Assert.Equal("New Range Value 11 not valid. Should be value in range [0 - 10]",
                Assert.Throws<ArgumentOutOfRangeException>(() => s.Level = 11).Message);
            Assert.Equal("Value pink not valid - not in value list.",
                Assert.Throws<ArgumentOutOfRangeException>(() => s.Colour = "pink").Message);
            Assert.Equal("Value 5 is not a vaild System.Int32.  Setting value must be of same type as System.String",
                Assert.Throws<ArgumentOutOfRangeException>(() => new Any(typeof(string), "none").Set(5)).Message);
            // A refused set leaves the previous value in place.
            Assert.Equal(10, s.Gain);
        }

        [Fact]
        public void ValuesAreValidatedAgainstTheirConstraints()
        {
            Settings s = new Settings();
            Assert.True(s.IsParamValueValid("Gain", 15));
            Assert.False(s.IsParamValueValid("Gain", 12));
            Assert.False(s.IsParamValueValid("Level", 11));
            Assert.True(s.IsParamValueValid("Colour", "blue"));
            Assert.False(s.IsParamValueValid("Colour", "pink"));
            // The value's type must match; 5 is not a string.
            Assert.False(s.IsParamValueValid("Note", 5));
            Assert.False(s.IsParamValueValid("Child.Gain", 12));
            Assert.True(s.IsParamValueValid("Count", 3));
            // An unconstrained param still checks the type, so "three" is refused for an int.
            Assert.False(s.IsParamValueValid("Count", "three"));
            Assert.True(s.IsValid());

            Checked c = new Checked();
            Assert.True(c.IsValid());
            Assert.True(c.IsParamValueValid("Speed", 6));
            Assert.False(c.IsParamValueValid("Speed", 5));
            Assert.False(c.IsParamValueValid("Volume", 1.0));
            Assert.False(c.IsParamValueValid("Shape", "oval"));
            c.Speed = 5;
            Assert.False(c.IsValid());
            Assert.True(new Device().IsValid());
        }

        [Fact]
        public void ObjectsAreComparedParamByParam()
        {
            Settings a = new Settings(), b = new Settings();
            XmlDocument doc = new XmlDocument();
            Assert.Null(a.CompareAll(doc, "Settings", b));
            // Equal objects give a null difference and CompareTo 0.
            Assert.Equal(0, a.CompareTo(b));

            b.Count = 2;
            b.Items = null;
            b.Child.Gain = 20;
            XmlElement diff = a.CompareAll(doc, "Settings", b);
            // Count, Items and Child differ. Each difference element holds this object's value as
            // text and the other's in the Other attribute, with null written "null".
            Assert.Equal(3, diff.ChildNodes.Count);
            Assert.Equal("1", diff["Count"].InnerText);
            Assert.Equal("2", diff["Count"].GetAttribute("Other"));
            Assert.Equal("null", diff["Items"].GetAttribute("Other"));
            // Differences in a nested object nest under its member name.
            Assert.Equal("20", diff["Child"]["Gain"].GetAttribute("Other"));
            Assert.Equal("null", b.CompareAll(doc, "Settings", a)["Items"].InnerText);
            // Any difference makes CompareTo return 1.
            Assert.Equal(1, a.CompareTo(b));
            // Ignored names match ignoring case, and a dotted path ignores one nested member.
            Assert.Null(a.CompareAll(doc, "Settings", b, new List<string> { "count", "items", "Child.Gain" }));
            // A different class gives one element whose text is TypeDifference.
            Assert.Equal("TypeDifference", a.CompareAll(doc, "Settings", new Mapped()).InnerText);

            Device x = new Device(), y = new Device();
            x.Children[0].Gain = 20;
            // "Children.Gain" ignores Gain on every list element.
            Assert.Null(x.CompareAll(doc, "Device", y, new List<string> { "Children.Gain" }));
            x.Children[1] = null;
            // With y as the caller, its Child against x's null gives TypeDifference; with x as the
            // caller, its null against y's Child puts y's class name in Other.
            Assert.Equal("TypeDifference", y.CompareAll(doc, "Device", x)["Children"]["Children_1_"].InnerText);
            Assert.Equal("ParamObj.Tests.Child", x.CompareAll(doc, "Device", y)["Children"]["Children_1_"].GetAttribute("Other"));

            int result = 0;
            Assert.True(a.CompareParamValue(a.GetParamIndex("Count"), 3, ref result));
            // Count 1 against 3 gives -1.
            Assert.Equal(-1, result);
            Assert.True(a.CompareParamValue(a.GetParamIndex("Items"), new List<int> { 1, 2, 3 }, ref result));
            Assert.Equal(0, result);
            // Lists of different length return false.
            Assert.False(a.CompareParamValue(a.GetParamIndex("Items"), new List<int> { 1 }, ref result));
        }

        [Fact]
        public void ChangesAreNotified()
        {
            Settings s = new Settings();
            List<string> events = new List<string>();
            s.BeforeParamObjChange += (sender, e) => events.Add("before " + e.ChangeInfo);
            s.AfterParamObjChange += (sender, e) => events.Add("after " + e.ChangeInfo);

            s.SetParamValue(s.GetParamIndex("Count"), 5);
            // The event argument's ChangeInfo carries the param name.
            Assert.Equal(new[] { "before Count", "after Count" }, events);
            Assert.True(s.HasChanged);
            s.ClearDirtyBit();
            Assert.False(s.HasChanged);

            events.Clear();
            Assert.True(s.StartChange("Count"));
            s.StartChange("Ratio");
            s.EndChange();
            s.EndChange();
            // Nested StartChange calls raise events only for the outermost name, and only once
            // across both EndChange calls.
            Assert.Equal(new[] { "before Count", "after Count" }, events);

            events.Clear();
            s.DisableChangeNotification = true;
            s.SetParamValue(s.GetParamIndex("Count"), 6);
            // Count still changes to 6 while no events fire.
            Assert.Empty(events);

            s.DisableChangeNotification = false;
            s.Gain = 50;
            s.ClearDirtyBit();
            s.BeforeParamObjChange += (sender, e) => e.AllowChange = false;
            // A BeforeParamObjChange handler setting AllowChange false makes StartChange,
            // SetParamValue and SetItemDefault return false.
            Assert.False(s.StartChange("Count"));
            s.EndChange();
            Assert.False(s.SetParamValue(s.GetParamIndex("Count"), 7));
            Assert.False(s.SetParamValue(s.GetParamIndex("Level"), 1));
            Assert.False(s.SetItemDefault(s.GetParamIndex("Gain")));
            // None of the vetoed changes took effect, and the dirty flag stays clear.
            Assert.Equal(new object[] { 6, 5, 50, false }, new object[] { s.Count, s.Level, s.Gain, s.HasChanged });
        }

        [Fact]
        public void ReportMembersAreListed()
        {
            Settings s = new Settings();
            // Hits comes before Gain: fields are listed before properties.
            Assert.Equal(2, s.GetReportParamCount());
            Assert.Equal("Hits", s.GetReportParamName(0));
            Assert.Equal("Gain", s.GetReportParamName(1));
            Assert.Equal(1, s.GetReportParamIndex("Gain"));
            Assert.Equal(typeof(int), s.GetReportParamType(0));
            Assert.Equal(2, s.GetReportParamValue(0));
            Assert.Equal(10, s.GetReportParamValue(1));
            Assert.Null(s.GetSpecialReportParamType(0));
            // The report list uses the same constraint lookup as the param list.
            Assert.Equal(typeof(Step), s.GetSpecialReportParamType(1));
        }
    }
}

/*
 * Checks that Clone gives an object whose nested objects, lists, arrays and dictionaries are
 * independent of the source, with no change handlers attached. It also checks that CreateNewObject
 * gives the same class with its initial values. Through ICreateAble, a GenericParamObject clone
 * keeps OriginalClass, XML and Summary, while a fresh one keeps only OriginalClass.
 */
using System.Collections.Generic;
using System.Xml;
using NorleriaDefines;
using Xunit;

namespace ParamObj.Tests
{
    public class CloneTests
    {
        [Fact]
        public void CloneHoldsItsOwnCopies()
        {
            Mapped a = new Mapped();
            a.Count = 5;
            a.Child.Gain = 20;
            a.Gain = 30;
            a.Items.Add(4);
            a.AfterParamObjChange += (sender, e) => { };

            Mapped b = (Mapped)a.Clone();
            // CompareAll gives null when nothing differs; "Map" is passed as an ignored name, so
            // the dictionary is checked separately on the next line.
            Assert.Null(a.CompareAll(new XmlDocument(), "Mapped", b, new List<string> { "Map" }));
            Assert.Equal(a.Map, b.Map);
            // a has an AfterParamObjChange handler from above, yet the clone is expected to report
            // false here.
            Assert.False(b.IsEndChangeDelegate());

            b.Child.Gain = 40;
            b.Items[0] = 9;
            b.Gain = 50;
            b.Names[0] = "z";
            b.Map["key"] = "changed";
            // Expected source values: Items[0] stays 1 because the list starts {1, 2, 3} and 4 was
            // appended; "a" and "value" are the initial Names and Map entries.
            Assert.Equal(new object[] { 20, 1, 30, "a", "value" }, new object[] { a.Child.Gain, a.Items[0], a.Gain, a.Names[0], a.Map["key"] });
        }

        [Fact]
        public void CreateNewObjectGivesTheSameClassWithDefaults()
        {
            Settings a = new Settings();
            a.Count = 5;
            Settings b = Assert.IsType<Settings>(a.CreateNewObject());
            // 1 is the Count initializer, not the 5 set on the source.
            Assert.Equal(1, b.Count);
        }

        [Fact]
        public void GenericParamObjectIsCreatedThroughICreateAble()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<PARAM><m_Summary>a pump</m_Summary></PARAM>");
            GenericParamObject g = new GenericParamObject("Pump");
            // The m_Summary element is what Summary reports afterwards.
            g.LoadObject(doc.DocumentElement);
            g.XML = "<pump/>";

            ICreateAble host = g;
            GenericParamObject clone = (GenericParamObject)host.Clone();
            Assert.Equal(new[] { "Pump", "<pump/>", "a pump" }, new[] { clone.OriginalClass, clone.XML, clone.Summary });
            GenericParamObject fresh = (GenericParamObject)host.CreateNewObject();
            Assert.Equal(new[] { "Pump", null, null }, new[] { fresh.OriginalClass, fresh.XML, fresh.Summary });
        }
    }
}

/*
 * Tests the XML persistence of parameter objects: saving to a file and loading into fresh
 * instances, loading from a stream or an element, copying persistable values between objects,
 * keeping dictionary values' own classes, rejecting off-step values, releasing files after
 * failures, and raising one change notification per load. Each test instance gets its own
 * temporary file path, and Dispose deletes the file after the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;
using Xunit;

namespace ParamObj.Tests
{
    public class PersistenceTests : IDisposable
    {
        /// <summary>
        /// The initializer runs once per test instance, so each test gets its own GUID-named file
        /// and tests can't clash over it.
        /// </summary>
        private readonly string m_File = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

        public void Dispose()
        {
            // File.Delete does not throw when the file is missing, so tests that never write the
            // file still dispose cleanly.
            File.Delete(m_File);
        }

        [Fact]
        public void SavedFileLoadsIntoANewObject()
        {
            Mapped a = new Mapped();
            a.Count = 3;
            a.Ratio = 0.1;
            a.Mode = Mode.On;
            // The XML special characters check that the saved text is escaped and read back
            // unchanged.
            a.Child.Label = "<a & b>";
            a.Child.Gain = 35;
            a.Items.Add(4);
            a.Names = new[] { "x", "y", "z" };
            a.Secret = null;
            a.Gain = 45;
            a.Level = 0;
            a.Colour = "blue";
            a.Note = "note";
            a.Scale = 2.5;
            // Display is not written to the file, so b keeps 7 after loading instead of getting
            // 99.
            a.Display = 99;
            a.Map["other"] = "more";
            a.SaveObject(m_File);

            XmlDocument file = new XmlDocument();
            file.Load(m_File);
            XmlElement param = file["DOCUMENT"]["OBJECT"]["PARAM"];
            Assert.NotNull(param["Count"]);
            Assert.Null(param["Display"]);

            Mapped b = new Mapped();
            b.LoadObject(m_File);
            // The test expects null here, meaning no difference outside the excluded names; Map is
            // checked on the next line and Display is left out because it is not saved.
            Assert.Null(a.CompareAll(new XmlDocument(), "Mapped", b, new List<string> { "Map", "Display" }));
            Assert.Equal(a.Map, b.Map);
            Assert.Null(b.Secret);
            Assert.Equal(7, b.Display);
        }

        [Fact]
        public void ObjectLoadsFromAStream()
        {
            Settings a = new Settings();
            a.Count = 8;
            a.SaveObject(m_File);

            Settings b = new Settings();
            using (FileStream stream = File.OpenRead(m_File))
            {
                b.LoadObject(stream);
            }
            Assert.Equal(8, b.Count);
        }

        [Fact]
        public void PersistableParamsCopyToAnObjectOfTheSameClass()
        {
            Settings a = new Settings();
            a.Gain = 55;
            a.Secret = "copied";
            a.Display = 1;

            Settings b = new Settings();
            a.CopyPersistableParamsTo(b);
            Assert.Equal(55, b.Gain);
            Assert.Equal("copied", b.Secret);
            Assert.Equal(7, b.Display);
            // Copying into an object of another class fails with TypeLoadException rather than
            // copying matching names.
            Assert.Throws<TypeLoadException>(() => a.CopyPersistableParamsTo(new Mapped()));
        }

        [Fact]
        public void DictionaryValuesLoadBackAsTheirOwnClasses()
        {
            DictWithStringKey a = new DictWithStringKey();
            Child child = new Child();
            child.Gain = 25;
            Settings settings = new Settings();
            settings.Count = 9;
            a.Dict["first"] = child;
            a.Dict["second"] = settings;
            a.SaveObject(m_File);
            XmlDocument file = new XmlDocument();
            file.Load(m_File);
            // The Type attribute holds "namespace.class, assembly", which lets the loader create a
            // Child or a Settings instead of the declared value type.
            Assert.Equal("ParamObj.Tests.Child, ParamObject.Tests", file.SelectSingleNode("//Item[@Key='first']/@Type").Value);

            DictWithStringKey b = new DictWithStringKey();
            b.LoadObject(m_File);
            Assert.Equal(25, Assert.IsType<Child>(b.Dict["first"]).Gain);
            Assert.Equal(9, Assert.IsType<Settings>(b.Dict["second"]).Count);
        }

        [Fact]
        public void GenericParamObjectReadsItsPersistOnlyFields()
        {
            XmlDocument doc = new XmlDocument();
            // The element names are the field names, so these fields are read directly; they are
            // checked only after being copied to b.
            doc.LoadXml("<PARAM><m_Active>true</m_Active><m_Name>pump</m_Name><m_Summary>a pump</m_Summary></PARAM>");
            GenericParamObject a = new GenericParamObject("Pump");
            a.LoadObject(doc.DocumentElement);

            GenericParamObject b = new GenericParamObject();
            a.CopyPersistableParamsTo(b);
            Assert.True(b.Active);
            Assert.Equal("pump", b.Name);
            Assert.Equal("a pump", b.Summary);
        }

        [Fact]
        public void OffStepValueFailsTheLoad()
        {
            Settings a = new Settings();
            a.Child.Gain = 20;
            a.SaveObject(m_File);
            // Turning the saved 10 into 12 puts a value off its allowed step into the file.
            File.WriteAllText(m_File, File.ReadAllText(m_File).Replace("<Gain>10</Gain>", "<Gain>12</Gain>"));

            // The setter is called through reflection, so its ArgumentOutOfRangeException arrives
            // wrapped in TargetInvocationException.
            TargetInvocationException ex = Assert.Throws<TargetInvocationException>(() => new Settings().LoadObject(m_File));
            Assert.IsType<ArgumentOutOfRangeException>(ex.InnerException);
        }

        [Fact]
        public void FailedLoadOrSaveLeavesNoFileOpen()
        {
            File.WriteAllText(m_File, "<DOCUMENT><PARAM>");
            Assert.Throws<XmlException>(() => new Settings().LoadObject(m_File));
            // FileShare.None fails if the failed load still held a handle on the file.
            File.Open(m_File, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();

            // Writing to /dev/full fails for lack of space; /proc/self/fd is then scanned to show
            // no descriptor to it stayed open, which needs Linux.
            Assert.Throws<Exception>(() => new Settings().SaveObject("/dev/full"));
            Assert.DoesNotContain(new DirectoryInfo("/proc/self/fd").GetFiles(), f => f.LinkTarget == "/dev/full");
        }

        [Fact]
        public void LoadNotifiesOnceAndLeavesTheObjectClean()
        {
            Settings a = new Settings();
            a.Count = 4;
            a.SaveObject(m_File);

            Settings b = new Settings();
            int after = 0;
            b.AfterParamObjChange += (sender, e) => after++;
            // Set beforehand so the test shows that loading clears the flag.
            b.HasChanged = true;
            b.LoadObject(m_File);
            // One event per load, not one per loaded param.
            Assert.Equal(1, after);
            Assert.False(b.HasChanged);
            Assert.Equal(4, b.Count);
        }
    }
}

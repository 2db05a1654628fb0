/*
 * Defines the ParamObject subclasses the tests work on. Settings holds one of each member kind:
 * plain [Param] fields, properties whose get and set go through Step, Range, Discrete or Any
 * fields, and [PersistOnly], [Report] and [AccessOnly] members. Child is nested inside it, and
 * Mapped adds a dictionary. Device covers lists of objects, image members and a uint step. Checked
 * declares generic constraints beside plain auto-properties.
 */
using System.Collections.Generic;
using System.Drawing;
using NorleriaDefines;

namespace ParamObj.Tests
{
    // small ParamObject subclasses declared as a caller of the library would
    public enum Mode { Off, On }

    public class Child : ParamObject
    {
        /// <summary>
        /// Integer, 0 to 100 in steps of 5, default 10; a set off the step throws through Step.Set.
        /// </summary>
        private Step m_Gain = new Step(typeof(int), 0, 100, 5, 10);

        [Param]
        public string Label = "child";

        [Param]
        public int Gain { get { return (int)m_Gain.Get(); } set { m_Gain.Set(value); } }
    }

    /// <summary>
    /// The tests expect 12 listed params: the fields in declaration order, then the properties.
    /// Secret and Hits are not among them, and Display is.
    /// </summary>
    public class Settings : ParamObject
    {
        private Step m_Gain = new Step(typeof(int), 0, 100, 5, 10);
        /// <summary>
        /// Inclusive 0 to 10, default 5.
        /// </summary>
        private Range m_Level = new Range(typeof(int), 0, 10, true, 5);
        /// <summary>
        /// Only these three strings are legal; "red" is the default.
        /// </summary>
        private Discrete m_Colour = new Discrete(typeof(string), new object[] { "red", "green", "blue" }, "red");
        /// <summary>
        /// Any value of type string, default "none"; it has no legal-value list.
        /// </summary>
        private Any m_Note = new Any(typeof(string), "none");
        private Step m_Scale = new Step(typeof(double), 0.5, 2.5, 1.0, 0.5);
        /// <summary>
        /// This field has no attribute, so only the Display property exposes it.
        /// </summary>
        private int m_Display = 7;

        [Param]
        public int Count = 1;

        [Param]
        public double Ratio = 0.25;

        [Param]
        public Mode Mode = Mode.Off;

        [Param]
        public Child Child = new Child();

        [Param]
        public List<int> Items = new List<int> { 1, 2, 3 };

        [Param]
        public string[] Names = { "a", "b" };

        /// <summary>
        /// Not listed, so GetParamIndex("Secret") returns -1.
        /// </summary>
        [PersistOnly]
        public string Secret = "hidden";

        /// <summary>
        /// Listed only by the report methods, at report index 0, ahead of Gain.
        /// </summary>
        [Report]
        public int Hits = 2;

        [Param, Report]
        public int Gain { get { return (int)m_Gain.Get(); } set { m_Gain.Set(value); } }

        [Param]
        public int Level { get { return (int)m_Level.Get(); } set { m_Level.Set(value); } }

        [Param]
        public string Colour { get { return (string)m_Colour.Get(); } set { m_Colour.Set(value); } }

        [Param]
        public string Note { get { return (string)m_Note.Get(); } set { m_Note.Set(value); } }

        [Param]
        public double Scale { get { return (double)m_Scale.Get(); } set { m_Scale.Set(value); } }

        [AccessOnly]
        public int Display { get { return m_Display; } set { m_Display = value; } }
    }

    /// <summary>
    /// Being a subclass, it makes CompareAll against a plain Settings report TypeDifference.
    /// </summary>
    public class Mapped : Settings
    {
        [Param]
        public Dictionary<string, string> Map = new Dictionary<string, string> { { "key", "value" } };
    }

    // pictures, whose classes have no parameterless constructor, an unsigned step and a list of objects
    public class Device : ParamObject
    {
        /// <summary>
        /// 10 to 100 in steps of 10, default 20; 30u sits at legal index 2.
        /// </summary>
        private Step m_Port = new Step(typeof(uint), 10u, 100u, 10u, 20u);

        /// <summary>
        /// Two elements, so compare output names them Children_0_ and Children_1_.
        /// </summary>
        [Param]
        public List<Child> Children = new List<Child> { new Child(), new Child() };

        /// <summary>
        /// Both picture members start null, and GetByName returns null for them.
        /// </summary>
        [Param]
        public Image Frame;

        [Param]
        public Bitmap Picture { get; set; }

        [Param]
        public uint Port { get { return (uint)m_Port.Get(); } set { m_Port.Set(value); } }
    }

    // properties checked by the generic constraints of ConstraintExternal.cs
    public class Checked : ParamObject
    {
        private Descrete<string> m_Shape = new Descrete<string>(new[] { "round", "square" }, "round");
        private Range<double> m_Volume = new Range<double>(0.0, 1.0, false, 0.5);
        /// <summary>
        /// 0 to 10 in steps of 2, default 4.
        /// </summary>
        private Step<int> m_Speed = new Step<int>(0, 10, 2, 4);

        /// <summary>
        /// The auto-properties do not pass through the constraint fields, so setting Speed to 5
        /// succeeds, and only IsValid reports the problem.
        /// </summary>
        [Param]
        public string Shape { get; set; } = "round";

        [Param]
        public double Volume { get; set; } = 0.5;

        [Param]
        public int Speed { get; set; } = 4;
    }
}

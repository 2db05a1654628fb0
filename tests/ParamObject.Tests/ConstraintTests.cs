/*
 * Exercises the constraint classes directly. It covers inclusive and exclusive Range bounds, Step
 * values counted from the minimum for integer, unsigned and floating types, and refusal of values
 * whose type differs from the constraint's type, even when the number itself would fit.
 * Constructor arguments run type, minimum, maximum, then step or inclusive flag, then default.
 */
using Xunit;

namespace ParamObj.Tests
{
    public class ConstraintTests
    {
        [Fact]
        public void RangeBoundsAreInclusiveOrExclusive()
        {
            Range inclusive = new Range(typeof(int), 0, 10, true, 5);
            Assert.True(inclusive.Validate(0));
            Assert.True(inclusive.Validate(10));
            Assert.False(inclusive.Validate(11));

            Range exclusive = new Range(typeof(int), 0, 10, false, 5);
            Assert.False(exclusive.Validate(0));
            Assert.False(exclusive.Validate(10));
            Assert.True(exclusive.Validate(1));

            Assert.True(new Range<double>(0.0, 1.0, true, 0.5).Validate(1.0));
            Assert.False(new Range<double>(0.0, 1.0, false, 0.5).Validate(1.0));
        }

        [Fact]
        public void IntegerStepsAreMeasuredFromTheMinimum()
        {
            // Example: min 1, step 3, max 100. 4 = 1 + 3 passes, 5 is not on the step, and 103 = 1
            // + 34 × 3 is on the step but above the maximum.
            Step step = new Step(typeof(long), 1L, 100L, 3L, 1L);
            Assert.True(step.Validate(4L));
            Assert.False(step.Validate(5L));
            Assert.False(step.Validate(103L));

            Step<int> generic = new Step<int>(1, 9, 2, 1);
            Assert.True(generic.Validate(3));
            Assert.False(generic.Validate(4));
            Step<uint> unsigned = new Step<uint>(1u, 9u, 2u, 1u);
            Assert.True(unsigned.Validate(3u));
            Assert.False(unsigned.Validate(4u));
        }

        [Fact]
        public void FloatingStepsAreMeasuredFromTheMinimum()
        {
            // Example: min 0.5, step 1.0. 1.5 and 2.5 are one and two steps up, so both pass (2.5
            // is the maximum); 1.0 is half a step off.
            Step step = new Step(typeof(double), 0.5, 2.5, 1.0, 0.5);
            Assert.True(step.Validate(1.5));
            Assert.True(step.Validate(2.5));
            Assert.False(step.Validate(1.0));

            Step single = new Step(typeof(float), 0.1f, 1.0f, 0.3f, 0.1f);
            // 0.7f is two steps of 0.3f above 0.1f; 0.5f is not a whole number of steps.
            Assert.True(single.Validate(0.7f));
            Assert.False(single.Validate(0.5f));

            Step<double> generic = new Step<double>(0.5, 2.5, 1.0, 0.5);
            Assert.True(generic.Validate(1.5));
            Assert.False(generic.Validate(1.0));

            Settings s = new Settings();
            object legal = null;
            // Legal value index 1 is 0.5 + 1 × 1.0 = 1.5, which must also validate and assign.
            Assert.True(s.GetLegalValue(s.GetParamIndex("Scale"), 1, ref legal));
            Assert.Equal(1.5, legal);
            Assert.True(s.IsParamValueValid("Scale", legal));
            s.Scale = 1.5;
            Assert.Equal(1.5, s.Scale);
        }

        [Fact]
        public void ValuesOfTheWrongTypeAreRefused()
        {
            // 15L is on Gain's step, but it is a long, not an int, so it is refused.
            Assert.False(new Step(typeof(int), 0, 100, 5, 10).Validate(15L));
            Assert.False(new Step<int>(1, 9, 2, 1).Validate(3L));
            Assert.False(new Range(typeof(int), 0, 10, true, 5).Validate(5L));
            // "1" is in the list, but the int 1 is not a string.
            Assert.False(new Discrete(typeof(string), new object[] { "1", "2" }, "1").Validate(1));
            Assert.False(new Any(typeof(string), "none").Validate(1));
        }
    }
}

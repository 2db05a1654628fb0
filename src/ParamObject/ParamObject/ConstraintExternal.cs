/*
 * Generic constraints share a base that holds the constraint kind and a typed default, and each
 * one only answers whether a proposed value is allowed. Descrete accepts members of a fixed list.
 * Range accepts values between two bounds, with or without the ends. Step accepts values within
 * bounds that sit a whole number of steps above the minimum. The base stores the kind and default
 * once at construction, each subclass supplies Validate, and none of these classes keeps a current
 * value.
 */
using System;
using System.Collections.Generic;
using BasicMathOperations;

namespace ParamObj
{
    public abstract class ConstraintExternal<T> : IConstraint
    {
        private readonly ConstraintType m_Type;
        private readonly T m_DefaultValue;

        protected ConstraintExternal(ConstraintType ct, T defaultValue)
        {
            m_Type = ct;
            m_DefaultValue = defaultValue;
        }
        /// <summary>
        /// The subclasses' private parameterless constructors use this one, and the default stays
        /// default(T).
        /// </summary>
        protected ConstraintExternal(ConstraintType ct)
        {
            m_Type = ct;
        }


        #region IConstraint Members

        public ConstraintType Type
        {
            get { return m_Type; }
        }
        public T DefaultValue
        {
            get { return m_DefaultValue; }
        }

        public abstract bool Validate(object ProposedValue);

        #endregion
    }

    public class Descrete<T> : ConstraintExternal<T>
    {
        private readonly List<T> m_ValidValues;

        public Descrete(IEnumerable<T> validValues, T defaultValue)
            : base(ConstraintType.DISCRETE, defaultValue)
        {
            // The sequence is copied, so later changes to the caller's collection don't alter the
            // allowed set.
            m_ValidValues = new List<T>(validValues);
        }

        private Descrete()
            : base(ConstraintType.DISCRETE)
        {
        }

        public override bool Validate(object proposedValue)
        {
            // The cast throws InvalidCastException when the value isn't a T; membership uses the
            // default equality of T, and duplicates in the list change nothing.
            T newval = (T)proposedValue;
            return m_ValidValues.Contains(newval);
        }

        public IEnumerable<T> ValidValues
        {
            get { return m_ValidValues; }
        }
    }

    public class Range<T> : ConstraintExternal<T>
        where T : IComparable
    {
        public readonly T MinValue;
        public readonly T MaxValue;
        public readonly bool Inclusive;

        public Range(T min, T max, bool inclusive, T defaultValue)
            : base(ConstraintType.RANGE, defaultValue)
        {
            this.MinValue = min;
            this.MaxValue = max;
            this.Inclusive = inclusive;
        }

        private Range()
            : base(ConstraintType.RANGE)
        {
        }

        public override bool Validate(object proposedValue)
        {
            bool retval = false;
            T newVal = (T)proposedValue;
            // Both comparisons start from the proposed value, so a negative result means below the
            // bound and a positive one means above it.
            int minCompare = newVal.CompareTo(MinValue);
            int maxCompare = newVal.CompareTo(MaxValue);

            // With min 1 and max 5, the value 5 passes when Inclusive and fails otherwise, because
            // maxCompare is 0.
            if (Inclusive)
            {
                retval = minCompare >= 0 && maxCompare <= 0;
            }
            else
            {
                retval = minCompare > 0 && maxCompare < 0;
            }

            return retval;
        }
    }

    public class Step<T> : ConstraintExternal<T> where T : IComparable
    {
        public readonly T m_Max;
        public readonly T m_Min;
        public readonly T m_Stepsize;

        public Step(T min, T max, T step, T defaultValue)
            : base(ConstraintType.STEP, defaultValue)
        {
            m_Max = max;
            m_Min = min;
            m_Stepsize = step;
        }

        private Step()
            : base(ConstraintType.STEP)
        {
        }

        public override bool Validate(object proposedValue)
        {
            bool retval = false;
            // The runtime type of the default, not T, decides both the exact-type check and which
            // step arithmetic runs.
            Type type = base.DefaultValue.GetType();

            // If they aren't the same type then this is definitely outside of the bounds..
            if (type == proposedValue.GetType())
            {
                T newVal = (T)proposedValue;
                int minCompare = newVal.CompareTo(m_Min);
                int maxCompare = newVal.CompareTo(m_Max);
                // The bounds always include their ends here, unlike Range.
                retval = minCompare >= 0 && maxCompare <= 0;

                if (retval)
                {
                    // Signed integral values are converted to long to check the step
                    if ((type == typeof(Int16)) || (type == typeof(Int32)) || (type == typeof(Int64)))
                    {
                        T stepsize = m_Stepsize;
                        // A zero step fails every value instead of dividing by zero; the zero is
                        // converted to the same type so CompareTo compares like with like.
                        if (stepsize.CompareTo(Convert.ChangeType(0, type)) != 0)
                        {
                            long localStepSize = (long)Convert.ChangeType(m_Stepsize, typeof(long));
                            long newValueLong = (long)Convert.ChangeType(proposedValue, typeof(long));
                            long minVal = newValueLong - (long)Convert.ChangeType(m_Min, typeof(long));

                            // Example: with min 2 and step 5, the value 12 leaves remainder 0 and
                            // passes, while 13 leaves 1 and fails.
                            long rem = minVal % localStepSize;
                            retval = rem == 0;
                        }
                        else
                        {
                            retval = false;
                        }
                    }
                    // This is a separate if, not an else, but a signed type never matches it, so
                    // at most one branch runs.
                    if (type == typeof(UInt16) || type == typeof(UInt32) || type == typeof(UInt64))
                    {
                        
                        UInt64 stepsize = (UInt64) Convert.ChangeType(m_Stepsize, typeof(UInt64));
                        if (stepsize != 0)
                        {
                            UInt64 newValueULong = (UInt64)Convert.ChangeType(proposedValue, typeof(UInt64));
                            // The range check above guarantees the value is at least min, so this
                            // unsigned subtraction cannot wrap.
                            UInt64 minVal = newValueULong - (UInt64) Convert.ChangeType(m_Min, typeof(UInt64));

                            UInt64 rem = minVal % stepsize;
                            retval = rem == 0;
                        }
                        else
                        {
                            retval = false;
                        }
                    }
                    // Floating point values pass when the offset from the minimum
                    // is within tolerance of a whole number of steps.
                    else if (type == typeof(float) || type == typeof(double))
                    {
                        double stepSize = (double) Convert.ChangeType(m_Stepsize, typeof(double));
                        if (!double.IsNaN(stepSize) && !double.IsInfinity(stepSize) && !BasicMathTools.IsZero(stepSize))
                        {
                            double newValueDouble = (double)Convert.ChangeType(proposedValue, typeof(double));
                            double minVal = newValueDouble - (double) Convert.ChangeType(m_Min, typeof(double));
                        
                            // IEEERemainder gives a result between minus and plus half a step, so
                            // a value just under a multiple lands near zero instead of near a full
                            // step. With min 0 and step 0.1, the value 0.3 leaves a tiny negative
                            // amount, where the % operator would give roughly 0.1.
                            double rem = Math.IEEERemainder(minVal, stepSize);
                            retval = BasicMathTools.IsZero(rem);
                        }
                        else
                        {
                            retval = false;
                        }
                    }
                }
            }

            // Types outside the three groups, such as decimal or byte, pass on the range check
            // alone.
            return retval;
        }
    }
}

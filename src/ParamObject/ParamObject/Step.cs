/*
 * Holds a numeric parameter value limited to an inclusive range and a step size. The constructor
 * stores the expected type, the bounds, the step and a default, which also becomes the current
 * value. Validate accepts a value only when its exact type matches and it lies a whole number of
 * steps above min. Set stores an accepted value or throws with a message naming the value, bounds
 * and step.
 */
using System;
using BasicMathOperations;

namespace ParamObj
{
    public class Step : IConstraint
    {
        #region IConstraint Members

        public ConstraintType Type
        {
            get { return ConstraintType.STEP; }
        }

        public bool Validate(object ProposedValue)
        {
            bool retval = false;
            // A null value throws from GetType, and any type besides the eight listed below fails.
            if (type == ProposedValue.GetType())
            {
                if (type == typeof(Int16) || type == typeof(Int32))
                {
                    // Int16 and Int32 share this branch through Convert.ToInt32, so min, max and
                    // stepsize may be boxed as any type it converts. Example: min 0, max 10 and
                    // step 3 accept 9 and reject 10, whose remainder is 1.
                    if (Convert.ToInt32(min) <= Convert.ToInt32(ProposedValue) && Convert.ToInt32(max) >= Convert.ToInt32(ProposedValue) && Convert.ToInt32(stepsize) != 0)
                    {
                        if (((Convert.ToInt32(ProposedValue) - Convert.ToInt32(min)) % Convert.ToInt32(stepsize)) == 0)
                            retval = true;
                    }
                }
                else if (type == typeof(UInt32))
                {
                    // These are unboxing casts, so min, max and stepsize must be boxed as exactly
                    // UInt32 or an InvalidCastException follows; the branches below unbox the same
                    // way with their own types.
                    if ((UInt32)min <= (UInt32)ProposedValue && (UInt32)max >= (UInt32)ProposedValue && (UInt32)stepsize != 0)
                    {
                        // The check that the value is at least min has already run, so the
                        // subtraction cannot wrap.
                        if ((((UInt32)ProposedValue - (UInt32)min) % (UInt32)stepsize) == 0)
                            retval = true;
                    }
                }
                else if (type == typeof(UInt16))
                {
                    if ((UInt16)min <= (UInt16)ProposedValue && (UInt16)max >= (UInt16)ProposedValue && (UInt16)stepsize != 0)
                    {
                        // UInt16 operands are promoted to int, so the difference and remainder are
                        // computed as int.
                        if ((((UInt16)ProposedValue - (UInt16)min) % (UInt16)stepsize) == 0)
                            retval = true;
                    }
                }
                else if (type == typeof(Single))
                {
                    if ((float)min <= (Single)ProposedValue && (float)max >= (Single)ProposedValue && BasicMathTools.IsZero((Single)stepsize) == false)
                    {
                        // A zero step is excluded above; the value passes when
                        // BasicMathTools.IsZero treats the remainder as zero, so rounding error
                        // within its tolerance doesn't reject a value that sits on the step.
                        float remainder = BasicMathTools.Remainder((Single)ProposedValue - (float)min, (Single)stepsize);
                        if (BasicMathTools.IsZero(remainder))
                            retval = true;
                    }
                }
                else if (type == typeof(System.Double))
                {
                    if ((double)min <= (Double)ProposedValue && (double)max >= (Double)ProposedValue && BasicMathTools.IsZero((double)stepsize) == false)
                    {
                        double remainder = BasicMathTools.Remainder((Double)ProposedValue - (double)min, (Double)stepsize);
                        if (BasicMathTools.IsZero(remainder))
                            retval = true;
                    }
                }
                else if (type == typeof(System.UInt64))
                {
                    if ((UInt64)min <= (UInt64)ProposedValue && (UInt64)max >= (UInt64)ProposedValue && (UInt64)stepsize != 0)
                    {
                        if ((((UInt64)ProposedValue - (UInt64)min) % (UInt64)stepsize) == 0)
                            retval = true;
                    }
                }
                else if (type == typeof(System.Int64))
                {
                    if ((Int64)min <= (Int64)ProposedValue && (Int64)max >= (Int64)ProposedValue && (Int64)stepsize != 0)
                    {
                        if ((((Int64)ProposedValue - (Int64)min) % (Int64)stepsize) == 0)
                            retval = true;
                    }
                }

            }
            return retval;
        }

        public object GetDefault()
        {
            return defaultvalue;
        }

        public object Get()
        {
            return currValue;
        }

        public bool Set(object value)
        {
            bool retval = false;
            if (Validate(value))
            {
                currValue = value;
                retval = true;
            }
            else
            {
                // Set never returns false; every rejection, whether for wrong type, out of range
                // or off the step, uses this one not-in-step message.
                string wrongstep = Properties.Resources.ERR_SETVALUE_NOTINSTEP;
                string message = string.Format(wrongstep, value.ToString(), min.ToString(), max.ToString(), stepsize.ToString());
                throw new ArgumentOutOfRangeException("", message);
            }

            return retval;
        }

        #endregion

        public object max;

        public object min;

        public object stepsize;

        private Type type;

        private object defaultvalue;

        private object currValue;

        public Step(Type newtype, object newmin, object newmax, object newstep, object newdefaultvalue)
        {
            max = newmax;
            min = newmin;
            stepsize = newstep;
            type = newtype;
            defaultvalue = newdefaultvalue;
            currValue = newdefaultvalue;
        }
    }
}

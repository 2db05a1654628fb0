/*
 * Holds one parameter value whose only constraint is its runtime type. The constructor fixes the
 * expected Type and a default, which also becomes the current value. Validate accepts a value only
 * when its exact type matches, and Set stores the value once Validate passes or throws otherwise.
 */
using System;

namespace ParamObj
{
    public class Any : IConstraint
    {
        private Type type;
        private object defaultvalue;
        private object currValue;

        public Any(Type newtype, object newdefaultvalue)
        {
            type = newtype;
            defaultvalue = newdefaultvalue;
            currValue = newdefaultvalue; 
        }

        #region IConstraint Members

        public ConstraintType Type
        {
            get { return ConstraintType.ANY; }
        }

        public bool Validate(object ProposedValue)
        {
            bool retval = false;
            // The match is exact, so a subclass instance fails; a null value throws from GetType
            // instead of returning false.
            if (type == ProposedValue.GetType())
            {
                retval = true;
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
                // Set never returns false: a rejected value becomes an ArgumentOutOfRangeException
                // whose message is filled with the value, its type and the expected type.
                string wrongtype = Properties.Resources.ERR_SETVALUE_WRONGTYPE;
                string message = string.Format(wrongtype, value, value.GetType(), type);
                throw new ArgumentOutOfRangeException("", message);
            }

            return retval;
        }

        #endregion
    }
}

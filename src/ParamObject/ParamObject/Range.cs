/*
 * Checks numeric values against a minimum and maximum of one declared type, and keeps a current
 * value that only a passing value can replace. Validate converts the bounds and the value to one
 * comparable type, then CompareRange applies either inclusive or strict bounds. Set returns true
 * or throws.
 */
using System;

namespace ParamObj
{
	public class Range : IConstraint
	{
		#region IConstraint Members

		public ConstraintType Type 
		{
			get { return ConstraintType.RANGE; }
		}

		public bool CompareRange<T>(T min, T max, T value) where T : IComparable<T>
		{	
			bool retval = false;
			// With min 1 and max 5, inclusive accepts 1 through 5, while strict accepts integers 2
			// through 4 only.
			if (inclusive)
			{
				if ((value.CompareTo(min) >= 0) && (value.CompareTo(max) <= 0))
					retval = true;
			}
			else
			{
				if ((value.CompareTo(min) > 0) && (value.CompareTo(max) < 0))
					retval = true;
			}

			return retval;
		}

		public bool Validate(object ProposedValue)
		{
			bool retval = false;
            // The runtime type must equal the declared type exactly, so a boxed Int32 fails a
            // range declared as Int64. Unlisted types such as byte or decimal return false.
            if (type == ProposedValue.GetType())
            {
                // Int16 and Int32 share the Int32 path through Convert. The float, double and
                // 64-bit branches unbox min and max directly, so those bounds must be stored as
                // that exact type.
                if (type == typeof(Int16) || type == typeof(Int32))
                    retval = CompareRange<int>(Convert.ToInt32(min), Convert.ToInt32(max), Convert.ToInt32(ProposedValue));
                else if (type == typeof(UInt16) || type == typeof(UInt32))
                    retval = CompareRange<UInt32>(Convert.ToUInt32(min), Convert.ToUInt32(max), Convert.ToUInt32(ProposedValue));
                else if (type == typeof(float))
                    retval = CompareRange<float>((float)min, (float)max, (Single)ProposedValue);
                else if (type == typeof(double))
                    retval = CompareRange<double>((double)min, (double)max, (Double)ProposedValue);
                else if (type == typeof(UInt64))
                    retval = CompareRange<UInt64>((UInt64)min, (UInt64)max, (UInt64)ProposedValue);
                else if (type == typeof(Int64))
                    retval = CompareRange<Int64>((Int64)min, (Int64)max, (Int64)ProposedValue);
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
			// A rejected value leaves currValue unchanged.
			if (Validate(value))
			{
				currValue = value;
				retval = true;
			}
			else
			{
				string wrongstep = Properties.Resources.ERR_SETVALUE_OUTRANGE;
				// The value, min and max fill the resource's format placeholders in that order.
				string message = string.Format(wrongstep, value, min, max);
				throw new ArgumentOutOfRangeException("", message);
			}

			return retval;
		}

		#endregion

		private Type type;

		private object defaultvalue;

		private object currValue;

		public object max;

		public object min;

		/// <summary>
		/// Decides whether values equal to min or max pass Validate.
		/// </summary>
		public bool inclusive;

		public Range(Type newtype, object newmin, object newmax, bool newinclusive, object newdefaultvalue)
		{
			max = newmax;
			min = newmin;
            inclusive = newinclusive;
			type = newtype;
			defaultvalue = newdefaultvalue;
			// The default is not checked against the range here.
			currValue = newdefaultvalue; 
		}
	}
}

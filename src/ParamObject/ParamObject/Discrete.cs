/*
 * Holds a parameter value restricted to a list of allowed objects. The constructor copies the
 * array into valuelist and makes the default the current value. Validate checks type and then
 * membership, and Set stores an accepted value or throws.
 */
using System;
using System.Collections;

namespace ParamObj
{
	public class Discrete : IConstraint
	{
		#region IConstraint Members

		public ConstraintType Type
		{ 
			get{ return ConstraintType.DISCRETE; } 
		}

		public bool Validate(object ProposedValue)
		{
			bool retval = false; 
			// The accepted type comes from the first list entry, not the type field; an empty list
			// throws here, and a null value throws from GetType.
			Type valueType = valuelist[0].GetType();
			if (valueType == ProposedValue.GetType())
			{
				foreach (object discreteValues in valuelist)
				{
					// object.Equals uses each value's own equality, so a boxed 3 matches another
					// boxed 3.
					if (object.Equals(discreteValues, ProposedValue))
					{
						retval = true;
						break;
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
				string wrongstep = Properties.Resources.ERR_SETVALUE_NOTINLIST;
				string message = string.Format(wrongstep, value);
				throw new ArgumentOutOfRangeException("", message);
			}

			return retval;
		}

		#endregion

		public ArrayList valuelist;

		private Type type;

		private object defaultvalue;

		private object currValue;

		public Discrete (Type newtype, object[] newvaluelist, object newdefaultvalue)
		{
			type = newtype;
			defaultvalue = newdefaultvalue;
			currValue = newdefaultvalue; 

			valuelist = new ArrayList();
			foreach(object item in newvaluelist)
			{
				valuelist.Add(item);
			}
		}
	}
}

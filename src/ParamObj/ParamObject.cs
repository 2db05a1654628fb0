using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;

using NorleriaDefines;
using NorleriaUtilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Linq;


namespace ParamObj
{
	/// <summary>
	/// Abstract base for parameter objects; subclasses only declare attributed fields and
	/// properties (plus optional "m_" companion constraint fields), and every lookup below is
	/// driven by reflection over the runtime type rather than by overridden members.
	/// </summary>
	public abstract class ParamObject : IReportable, ICreateAble, IComparable
	{
		/// <summary>
		/// Backing flag for HasChanged; SetParamValue and SetItemDefault set it before writing,
		/// while SaveObject, LoadObject and ClearDirtyBit clear it.
		/// </summary>
		private bool IsObjectDirty = false;
		/// <summary>
		/// Nesting depth of open StartChange calls; Before fires only when it rises from zero and
		/// After only when EndChange brings it back to zero, so nested writes produce one event
		/// pair.
		/// </summary>
		private int  StartEndChangeCount = 0;
        /// <summary>
        /// When true, StartChange neither counts nor raises BeforeParamObjChange and EndChange
        /// raises nothing, although EndChange still decrements a positive depth.
        /// </summary>
        private bool m_DisableChangeNotification;

		/// <summary>
		/// Signature shared by both change events; the sender is this object and the args carry the
		/// name of the field being changed.
		/// </summary>
		public delegate void ParamObjChangeHandler(Object SendingParamObject, ChangeEventArgs e);
		/// <summary>
		/// Raised by the outermost StartChange; handlers may clear AllowChange on the args to veto
		/// the write that follows.
		/// </summary>
		public event ParamObjChangeHandler BeforeParamObjChange;
		/// <summary>
		/// Raised by EndChange when the depth returns to zero, carrying ChangeInfo together with
		/// any ChildChangeEvent and SendingObject set during the bracket.
		/// </summary>
		public event ParamObjChangeHandler AfterParamObjChange;

        /// <summary>
        /// Cached fields with a Param or AccessOnly attribute, built by GetPublicFieldList on first
        /// use and never rebuilt; their order defines indices 0 to F-1 of the parameter index
        /// space.
        /// </summary>
        private FieldInfo[] m_cachedPublicFieldList;

        /// <summary>
        /// Cached properties with a Param or AccessOnly attribute; property k sits at parameter
        /// index F+k, where F is the cached field count.
        /// </summary>
        private PropertyInfo[] m_cachedPublicPropertyList;

        /// <summary>
        /// Cached ReportAttribute fields, the field half of the separate report index space used by
        /// the GetReport* members.
        /// </summary>
        private FieldInfo[] m_cachedReportableFieldList;

        /// <summary>
        /// Cached ReportAttribute properties, following the report fields in the report index
        /// space.
        /// </summary>
        private PropertyInfo[] m_cachedReportablePropertyList;

        /// <summary>
        /// Name of the field being changed, stored by the outermost StartChange and handed to both
        /// change events.
        /// </summary>
        private Object m_ChangeInfo;
        /// <summary>
        /// Extra payload copied into the AfterParamObjChange args and then cleared, so it applies
        /// to one notification only.
        /// </summary>
        private Object m_ChildChangeEvent;
        /// <summary>
        /// Object copied into the AfterParamObjChange args as SendingObject and then cleared after
        /// the event is raised.
        /// </summary>
        private Object m_SendingObject;

        // ---------------------------------------------------------
        public XmlElement TypesDifferent(XmlDocument xmlDoc, String Name, ParamObject OtherPO)
        {
            // Builds the difference node used by CompareAll when the runtime types differ: an
            // element named Name whose Type and Other attributes hold both full type names and
            // whose text is TypeDifference; OtherPO must not be null.
            String typeName = this.GetType().ToString();
            string otherTypeName = OtherPO.GetType().ToString();
            XmlElement dn = xmlDoc.CreateElement(Name);
            dn.SetAttribute("Type", typeName);
            dn.SetAttribute("Other", otherTypeName);
            dn.InnerText = "TypeDifference";
            return dn;
        }
        // ---------------------------------------------------------
        /// <summary>
        /// compares two single values and reports a difference
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="Name"></param>
        /// <param name="ThisVal"></param>
        /// <param name="OtherVal"></param>
        /// <returns></returns>
        protected System.Xml.XmlElement CompareItem(System.Xml.XmlDocument xmlDoc, String Name, object ThisVal, object OtherVal)
        {
            // Stays null when the values match or both are null, so callers can treat a null
            // return as "no difference".
            System.Xml.XmlElement dn = null;

            // A null side leaves its type null, which later routes the pair to the type-difference
            // branch unless both are null.
            Type thisType = null, otherType = null;
            // null reference checking for thisType
            if (ThisVal != null)
            {
                thisType = ThisVal.GetType();
            }

            // null reference checking for otherType
            if (OtherVal != null)
            {
                otherType = OtherVal.GetType();
            }

            // check that objects being tested are not null and they are of the same type
            if (thisType != null && otherType != null && thisType == otherType)
            {

                bool isOptherThanObject = false;
                bool isSame = false;

                // Doubles go through the shared tolerance-based comparison from BasicMathTools
                // instead of exact equality, so tiny rounding differences are not reported.
                if (ThisVal is double)
                {
                    isSame = BasicMathOperations.BasicMathTools.Compare((double)ThisVal, (double)OtherVal);
                    isOptherThanObject = true;
                }
                else if (ThisVal is IComparable)
                {
                    // The type check above guarantees OtherVal has the same runtime type, so
                    // CompareTo receives a compatible argument and zero means equal.
                    IComparable l = ThisVal as IComparable;
                    isSame = l.CompareTo(OtherVal) == 0;
                    isOptherThanObject = true;
                }
                else
                {
                    // Fallback for types that are neither double nor IComparable; if Equals
                    // throws, the exception is logged and the pair is reported as NotComparable
                    // instead.
                    try
                    {
                        isSame = ThisVal.Equals(OtherVal);
                        isOptherThanObject = true;
                    }
                    catch
                    {
                        NorleriaUtilities.Logging.LogException();
                    }
                }

                //if it is not primitive then we will not be carrying out comparison
                //if at this point isOptherThanObject is still not set to false we are 
                //to report that the element was not comparable...
                if (isOptherThanObject)
                {
                    //elements are comparable...
                    if (!isSame)
                    {
                        //param are NOT the same - report this
                        dn = xmlDoc.CreateElement(Name);
                        // For strings the element text and Other attribute show a focused excerpt;
                        // other types show their full ToString values.
                        String myVal, otherVal;

                        if (ThisVal.GetType() == typeof(String))
                        {
                            myVal = ThisVal as String;
                            otherVal = OtherVal as String;
                            // Characters are compared only over the shorter length; for example
                            // "abcd" against "ab" gives minLen 2.
                            int minLen = myVal.Length;

                            // Length attributes are added only when the lengths differ, letting a
                            // reader tell a length-only difference from a content difference.
                            if (myVal.Length != otherVal.Length)
                            {
                                dn.SetAttribute("OtherLength", otherVal.Length.ToString());
                                dn.SetAttribute("ThisLength", myVal.Length.ToString());
                                if (minLen>otherVal.Length)
                                {
                                    minLen = otherVal.Length;
                                }
                            }
                            // Both strings are enumerated in step; the loop stops at the first
                            // unequal character or at minLen, leaving index at the first differing
                            // position.
                            IEnumerator enumerator1 = myVal.GetEnumerator();
                            IEnumerator enumerator2 = otherVal.GetEnumerator();
                            int index = 0;
                            bool isCharSame = true;
                            // Example: "abXd" against "abcd" stops with index 2, because the
                            // characters at position 2 differ, so FirstDiff becomes 2.
                            while ((isCharSame == true) && (index < minLen))
                            {
                                enumerator1.MoveNext();
                                enumerator2.MoveNext();
                                IComparable myVal2 = enumerator1.Current as IComparable;
                                isCharSame = myVal2.CompareTo(enumerator2.Current) == 0;
                                if (isCharSame == true)
                                {
                                    index++;
                                }
                            }

                            // FirstDiff is zero-based; when one string is a prefix of the other it
                            // equals the shorter length.
                            dn.SetAttribute("FirstDiff", index.ToString());
                            //if we have covered the full string without spotting a difference...
                            if (isCharSame)
                            {
                                //main difference is of length - list a part at one of the ends of the strings
                                if (index >= myVal.Length)
                                {
                                    int len = Math.Min(40, otherVal.Length - index);
                                    myVal = "..." + otherVal.Substring(index, len);
                                }
                                else
                                {
                                    // This string is the longer one here, so its tail after the
                                    // shared prefix, at most 40 characters, becomes the text.
                                    int len = Math.Min(40, myVal.Length - index);
                                    myVal = "..." + myVal.Substring(index, len);
                                }
                                // The Other attribute carries a fixed message instead of a value
                                // when the strings differ only in length.
                                otherVal = "Strings only differ in length";
                                
                            }
                            else
                            {
                                //string some differences in middle
                                if (myVal.Length > 256 || otherVal.Length > 256)
                                {
                                    {
                                        int len = Math.Min(40, myVal.Length - index);
                                        myVal = "..." + myVal.Substring(index, len);
                                    }
                                    {
                                        int len = Math.Min(40, otherVal.Length - index);
                                        otherVal = "..." + otherVal.Substring(index, len);
                                    }
                                }
                                
                            }
                        }
                        else
                        {
                            // Non-string values are reported through ToString, so the report is
                            // only as informative as the type's ToString.
                            myVal = ThisVal.ToString();
                            otherVal = OtherVal.ToString();
                        }


                        // Convention for every difference node: the element text holds this
                        // object's value and the Other attribute holds the compared object's
                        // value.
                        dn.SetAttribute("Other", otherVal);
                        dn.InnerText = myVal;

                    }
                }
                else
                {
                    // Reached only when Equals threw; the element records the type so the
                    // unresolved comparison is still visible in the report.
                    dn = xmlDoc.CreateElement(Name);
                    dn.SetAttribute("Type", ThisVal.GetType().ToString());
                    dn.InnerText = "NotComparable";
                }
            }
            else if (thisType != otherType)
            {
                //types are different
                dn = xmlDoc.CreateElement(Name);
                if (thisType != null)
                {
                    dn.SetAttribute("Type", thisType.ToString());
                }
                if (otherType != null)
                {
                    dn.SetAttribute("Other", otherType.ToString());
                }
                dn.InnerText = "TypeDifference";
            }
            // Returns null for equal values and for two nulls; callers append the node only when
            // it is not null.
            return dn;
        }


        // ---------------------------------------------------------
        /// <summary>
        /// variables of same name indentified as being present in both lists are compared
        /// </summary>
        /// <param name="xmlDoc"></param>
        /// <param name="Name"></param>
        /// <param name="ThisList"></param>
        /// <param name="OtherList"></param>
        /// <returns></returns>
        protected XmlElement CompareList(XmlDocument xmlDoc, String Name, IList ThisList, IList OtherList, List<String> ExcludeFields)
        {
            // Runtime type of the current element of this list; null elements give null, which
            // sends them to CompareItem.
            Type tyia;
            XmlElement dn = null;
            // Elements are matched only by position, so lists of equal length are walked in
            // parallel and lists of different length are reported by count alone.
            if (ThisList.Count == OtherList.Count)
            {
                object thisObj, otherObj;
                String myName;

                IEnumerator thisE = ThisList.GetEnumerator();
                IEnumerator otherE = OtherList.GetEnumerator();

                // Position counter used to build child element names such as "Items_2_" for the
                // third element of a list named "Items".
                int nameIndex = 0;
                while(thisE.MoveNext())
                {
                    otherE.MoveNext();
                    thisObj = thisE.Current;
                    otherObj = otherE.Current;

                    tyia = (thisObj != null) ? thisObj.GetType() : null;
                    // The trailing underscore lets FieldNameMatch strip the "_N_" suffix again
                    // when a name is checked against the exclusions.
                    myName = Name + "_" + nameIndex.ToString() + "_";
                    XmlElement childNode = null;
                    ParamObject litemObj = null;
                    if (tyia != null)
                    {
                        // Only class or interface element types can be ParamObjects, so value-type
                        // elements skip the cast.
                        if (tyia.IsClass || tyia.IsInterface)
                        {
                            litemObj = thisObj as ParamObject;
                        }
                    }
                    // A ParamObject element is compared member by member with CompareAll, and the
                    // same exclusion list is passed on unchanged.
                    if (litemObj != null && otherObj != null)
                    {
                        ParamObject litemObjToCompare = (ParamObject)otherObj;
                        childNode = litemObj.CompareAll(xmlDoc, myName, litemObjToCompare, ExcludeFields);
                        
                    }
                    else
                    {
                        // Nested lists recurse, so lists of lists produce nested elements such as
                        // "Items_0_" containing "Items_0__1_".
                        if (thisObj is IList && otherObj != null)
                        {
                            IList thisSubList = thisObj as IList;
                            IList otherSubList = otherObj as IList;
                            childNode = CompareList(xmlDoc, myName, thisSubList, otherSubList, ExcludeFields);
                        }
                        else
                        {
                            // Everything else, including a null element on this side, is compared
                            // as a single value by CompareItem.
                            childNode = CompareItem(xmlDoc, myName, thisObj, otherObj);
                        }
                    }
                    if (childNode != null)
                    {
                        // The parent element is created only on the first difference, so identical
                        // lists return null and add nothing to the report.
                        if (dn == null)
                        {
                            dn = xmlDoc.CreateElement(Name);
                        }
                        dn.AppendChild(childNode);
                    }
                    nameIndex++;
                }
            }
            else
            {
                //lists are of different sizes - report this
                dn = xmlDoc.CreateElement(Name);
                // On a count mismatch no elements are compared; the node records both counts with
                // the text CountDifference.
                dn.SetAttribute("ListCount", ThisList.Count.ToString());
                dn.SetAttribute("OtherCount", OtherList.Count.ToString());
                dn.InnerText = "CountDifference";
            }
            return dn;
        }

        // ---------------------------------------------------------
        protected List<String> makeExcludeSubList(List<String> ExcludeFields, string ParamName)
        {
            // Returns the exclusions that apply inside one nested parameter: entries starting with
            // ParamName plus "." (ignoring case) with that prefix removed and the rest
            // lower-cased.
            List<String> subList = null;
            // Example: ParamName "Level_1" with ExcludeFields {"level_1.AppID", "Gain"} yields
            // {"appid"}; "Gain" does not match the prefix and is dropped.
            ParamName = ParamName.ToLower() + ".";
            if (ExcludeFields!=null && ExcludeFields.Count > 0)
            {
                string lcase;
                foreach (String s in ExcludeFields)
                {
                    lcase = s.ToLower();
                    if (lcase.StartsWith(ParamName))
                    {
                        if (subList == null)
                        {
                            subList = new List<string>();
                        }
                        subList.Add(lcase.Substring(ParamName.Length));
                    }
                }
            }
            // Null when the input is null or empty or nothing matches; CompareAll and CompareList
            // treat null as "exclude nothing".
            return subList;
        }


        // ---------------------------------------------------------
        /// <summary>
        /// compares every param of this object with those of the other object and returns
        /// an element describing the differences, or null if there are none.
        /// field names given in ExcludeFields are matched regardless of case and are not compared;
        /// names of the form level_1.AppID are passed on to the nested objects.
        /// </summary>
        /// <param name="OtherPO"></param>
        /// <returns></returns>
        public virtual XmlElement CompareAll(XmlDocument xmlDoc, String Name, ParamObject OtherPO)
        {
            // Convenience overload that compares every parameter with no exclusions.
            return CompareAll(xmlDoc, Name, OtherPO, null);
        }
        /// <summary>
        /// Walks the parameter index space of this object, comparing each value with the one at the
        /// same index in OtherPO and returning an element named Name that holds one child per
        /// difference, or null when nothing differs.
        /// </summary>
        public XmlElement CompareAll(XmlDocument xmlDoc, String Name, ParamObject OtherPO, List<String>ExcludeFields)
        {
            Type tyi;
            XmlElement dn = null;
            object thisParam, otherParam;

            // One matcher instance is reused for every parameter; setting FieldName prepares the
            // lower-cased forms that FieldCompare checks against each exclusion.
            FieldNameMatch fnm = new FieldNameMatch();
            

            //if the two object to be compared are of the same class...
            if (this.GetType() == OtherPO.GetType())
            {
                // Covers fields and properties alike, fields at indices 0 to F-1 and properties
                // after them.
                int numParams = this.GetParamCount();

                for (int idx = 0; idx < numParams; idx++)
                {
                    tyi = this.GetParamType(idx);
                    // if the type is a System.Type then there is nothing to compare as it will 
                    // be a PO object which is never design to be changed
                    // ignore this element of the data...
                    if (tyi != typeof(System.Type))
                    {
                        string fieldName = this.GetParamName(idx);

                        fnm.FieldName = fieldName;
                        // Exclusions match either the member name or the name without its "m_"
                        // prefix, ignoring case, so "gain" excludes a field called m_Gain.
                        if (ExcludeFields == null || !ExcludeFields.Exists(fnm.FieldCompare))
                        {
                            thisParam = this.GetParamValue(idx);
                            otherParam = OtherPO.GetParamValue(idx);

                            //if the params are not the same...
                            if (thisParam != null || otherParam != null)
                            {
                                XmlElement childNode = null;
                                // This side has a value and the other is null: the node text holds
                                // this value and Other is the literal "null".
                                if (thisParam != null && otherParam == null)
                                {
                                    //report the fact that the param not present in other object but in this
                                    childNode = xmlDoc.CreateElement(fieldName);
                                    childNode.SetAttribute("Other", "null");
                                    childNode.InnerText = thisParam.ToString();
                                }
                                else if (thisParam == null && otherParam != null)
                                {
                                    childNode = xmlDoc.CreateElement(fieldName);
                                    childNode.SetAttribute("Other", otherParam.ToString());
                                    childNode.InnerText = "null";
                                }
                                else
                                {
                                    ParamObject litemObj = null;
                                    // Only class or interface parameter types can hold a nested
                                    // ParamObject.
                                    if (tyi != null)
                                    {
                                        if (tyi.IsClass || tyi.IsInterface)
                                        {
                                            litemObj = thisParam as ParamObject;
                                        }
                                    }
                                    if (litemObj != null)
                                    {
                                        ParamObject litemObjToCompare = (ParamObject)otherParam;
                                        // The nested object sees only the exclusions written as
                                        // "fieldName.x", with the prefix removed, so exclusions
                                        // can target members at any depth.
                                        List<String> subList = makeExcludeSubList(ExcludeFields, fieldName);
                                        childNode = litemObj.CompareAll(xmlDoc, fieldName, litemObjToCompare, subList);
                                    }
                                    else
                                    {

                                        // List parameters are compared by position through
                                        // CompareList, using the same narrowed exclusion list.
                                        if (thisParam is IList)
                                        {
                                         
                                            IList thisSubList = thisParam as IList;
                                            IList otherSubList = otherParam as IList;
                                            
                                            childNode = CompareList(xmlDoc, fieldName, thisSubList, otherSubList, makeExcludeSubList(ExcludeFields, fieldName));

                                        }
                                        else
                                        {
                                            // Scalar and other values fall through to CompareItem,
                                            // which reports type, value or comparability
                                            // differences.
                                            childNode = CompareItem(xmlDoc, fieldName, thisParam, otherParam);
                                        }
                                    }
                                }
                                if (childNode != null)
                                {
                                    // The outer element is created lazily so that an object with
                                    // no differences returns null.
                                    if (dn == null)
                                    {
                                        dn = xmlDoc.CreateElement(Name);
                                    }
                                    dn.AppendChild(childNode);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Objects of different runtime types are not compared member by member; a single
                // TypeDifference node is returned instead.
                dn = TypesDifferent(xmlDoc, Name, OtherPO);
                
            }
            
            
            return dn;
        }

        // ---------------------------------------------------------
        /// <summary>
        /// this function compares every item in the paramobject.  It has been implemented
        /// only to return a non zero value to indicate whether two objects are the same 
        /// or different.  There is no indication of the size of the difference.  As such 
        /// the return value will never be negative.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(Object obj)
        {
            // Result is 0 only when CompareAll finds no difference; any difference, a null
            // argument or a non-ParamObject argument gives 1.
            int returnValue = 0;
            ParamObject OtherPO = obj as ParamObject;
            if (OtherPO==null)
            {
                //bad object to compare
                return 1;
            }
            else
            {
                // A scratch document is created only to own the difference nodes; the nodes
                // themselves are checked only for null and then discarded.
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement dn = CompareAll(xmlDoc, this.GetType().ToString(), OtherPO);
                if (dn != null)
                {
                    //different - this function does not determine which way around the difference is!
                    returnValue = 1;
                }
            }
            return returnValue;
        }



		// ---------------------------------------------------------
		public ParamObject()
		{
            // Every instance starts clean with no open change bracket; the reflection caches stay
            // null until first use.
            IsObjectDirty = false;
			StartEndChangeCount = 0;
		}

        // ---------------------------------------------------------
        private int GetPersistableFieldCount()
        {
            // Counts members that would be persisted: each PersistOnly attribute and each Param
            // attribute adds one, independent of the public index space, which is built from Param
            // and AccessOnly.
            FieldInfo[] FieldList;
            Attribute[] FieldAttributes;

            Type myType = this.GetType();
            // NonPublic is included, so private attributed fields also count; members are selected
            // by attribute, not by visibility.
            FieldList = myType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            int count = 0;
            foreach (FieldInfo fi in FieldList)
            {
                FieldAttributes = Attribute.GetCustomAttributes(fi);
                if (FieldAttributes.Length > 0)
                {
                    foreach (Attribute a in FieldAttributes)
                    {
                        string name = a.ToString();
                        // Attribute names are compared through XMLUtils.CompareIgnoreNS, and
                        // ToString on an attribute gives its type name, so the attributes are
                        // recognised by name rather than by type.
                        bool bParam = XMLUtils.CompareIgnoreNS(name, "ParamAttribute");
                        bool bPersistOnly = XMLUtils.CompareIgnoreNS(name, "PersistOnlyAttribute");
                        bool bAccOnly = XMLUtils.CompareIgnoreNS(name, "AccessOnlyAttribute");

                        // The three flags are computed for one attribute at a time, so the
                        // AccessOnly test looks at the same attribute as the Param test, not at
                        // the field's other attributes.
                        if (bPersistOnly)
                        {
                            count++;
                        }
                        else
                        {
                            if (bParam && !bAccOnly)
                            {
                                count++;
                            }
                        }
                    }
                }
            }

            return count;
        }

        // ---------------------------------------------------------
        private System.Reflection.FieldInfo[] GetPublicFieldList()
        {
            // Later calls return the cached array, so members added after the first call are never
            // seen by this instance.
            if (m_cachedPublicFieldList != null)
            {
                return m_cachedPublicFieldList;
            }

            FieldInfo[] FieldList;
            Attribute[] FieldAttributes;

            Type myType = this.GetType();
            // Same binding flags as the persistable count, including non-public instance fields of
            // the runtime type.
            FieldList = myType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            int count = 0;
            foreach (FieldInfo fi in FieldList)
            {
                FieldAttributes = Attribute.GetCustomAttributes(fi);
                if (FieldAttributes.Length > 0)
                {
                    foreach (Attribute a in FieldAttributes)
                    {
                        string name = a.ToString();

                        // First pass counts matches to size the array; each matching attribute
                        // adds one, so the array holds one entry per matching attribute.
                        if (XMLUtils.CompareIgnoreNS(name, "ParamAttribute") || XMLUtils.CompareIgnoreNS(name, "AccessOnlyAttribute"))
                        {
                            count++;
                        }
                    }
                }
            }

            // The second pass must apply exactly the same test as the first, or the array would be
            // under- or over-filled.
            m_cachedPublicFieldList = new FieldInfo[count];
            count = 0;
            foreach (FieldInfo fi in FieldList)
            {
                FieldAttributes = Attribute.GetCustomAttributes(fi);
                if (FieldAttributes.Length > 0)
                {
                    foreach (Attribute a in FieldAttributes)
                    {
                        string name = a.ToString();

                        if (XMLUtils.CompareIgnoreNS(name, "ParamAttribute") || XMLUtils.CompareIgnoreNS(name, "AccessOnlyAttribute"))
                        {
                            // Entries are stored in the order GetFields returns them, and that
                            // order fixes the parameter indices used everywhere else.
                            m_cachedPublicFieldList[count++] = fi;
                        }
                    }
                }
            }

            return m_cachedPublicFieldList;
        }

        // ---------------------------------------------------------
        private int GetPublicFieldListCount()
        {
            // Builds the field cache if needed so the length is always available.
            if (m_cachedPublicFieldList == null)
            {
                this.GetPublicFieldList();
            }
            return m_cachedPublicFieldList.Length;
        }

        // ---------------------------------------------------------
        private int GetPublicPropertyListCount()
        {
            // Builds the property cache if needed; its length is the number of property indices
            // after the fields.
            if (m_cachedPublicPropertyList == null)
            {
                this.GetPublicPropertyList();
            }
            return m_cachedPublicPropertyList.Length;
        }

        // ---------------------------------------------------------
        private int GetPersistablePropertyCount()
        {
            // Property counterpart of GetPersistableFieldCount: each PersistOnly attribute and
            // each Param attribute adds one.
            PropertyInfo[] PropertyList;
            Attribute[] PropertyAttributes;

            Type myType = this.GetType();
            PropertyList = myType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetProperty);
            int count = 0;
            foreach (PropertyInfo pi in PropertyList)
            {
                PropertyAttributes = Attribute.GetCustomAttributes(pi);
                if (PropertyAttributes.Length > 0)
                {
                    foreach (Attribute a in PropertyAttributes)
                    {
                        string name = a.ToString();

                        bool bParam = XMLUtils.CompareIgnoreNS(name, "ParamAttribute");
                        // As with fields, the flags come from a single attribute, so one attribute
                        // can never be both Param and AccessOnly at once.
                        bool bPersistOnly = XMLUtils.CompareIgnoreNS(name, "PersistOnlyAttribute");
                        bool bAccOnly = XMLUtils.CompareIgnoreNS(name, "AccessOnlyAttribute");

                        if (bPersistOnly)
                        {
                            count++;
                        }
                        else
                        {
                            if (bParam && !bAccOnly)
                            {
                                count++;
                            }
                        }
                    }
                }
            }

            return count;
        }

        // ---------------------------------------------------------
        private System.Reflection.PropertyInfo[] GetPublicPropertyList()
        {
            // Cached after the first call, like the field list; the order of this array fixes
            // parameter indices F and above.
            if (m_cachedPublicPropertyList != null)
            {
                return m_cachedPublicPropertyList;
            }

            PropertyInfo[] PropertyList;
            Attribute[] PropertyAttributes;

            Type myType = this.GetType();
            PropertyList = myType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetProperty);
            int count = 0;
            foreach (PropertyInfo pi in PropertyList)
            {
                PropertyAttributes = Attribute.GetCustomAttributes(pi);
                if (PropertyAttributes.Length > 0)
                {
                    foreach (Attribute a in PropertyAttributes)
                    {
                        string name = a.ToString();

                        // Counting pass; the same condition must be used in the filling pass below
                        // so the array size matches.
                        if (XMLUtils.CompareIgnoreNS(name, "ParamAttribute") || XMLUtils.CompareIgnoreNS(name, "AccessOnlyAttribute"))
                        {
                            count++;
                        }
                    }
                }
            }

            m_cachedPublicPropertyList = new PropertyInfo[count];
            count = 0;
            foreach (PropertyInfo pi in PropertyList)
            {
                PropertyAttributes = Attribute.GetCustomAttributes(pi);
                if (PropertyAttributes.Length > 0)
                {
                    foreach (Attribute a in PropertyAttributes)
                    {
                        string name = a.ToString();

                        if (XMLUtils.CompareIgnoreNS(name, "ParamAttribute") || XMLUtils.CompareIgnoreNS(name, "AccessOnlyAttribute"))
                        {
                            // Fills in declaration order as returned by GetProperties; each
                            // matching attribute adds one entry.
                            m_cachedPublicPropertyList[count++] = pi;
                        }
                    }
                }
            }


            return m_cachedPublicPropertyList;
        }

        // ---------------------------------------------------------
        private bool IsParamObject(System.Type varType)
        {
            // Reports whether a class type has a base class whose name matches "ParamObject"
            // through CompareIgnoreNS; GetParamValue uses it to avoid constructing nested
            // parameter objects.
            Type FoundType = null;
            if (varType.IsClass)
            {
                // Walks from the type itself up through every base type until a match is found or
                // the chain ends at null.
                for (Type ty = varType; ty != null; ty = ty.BaseType)
                {
                    if (XMLUtils.CompareIgnoreNS(ty.ToString(), "ParamObject") == true)
                    {
                        FoundType = ty;
                        break;
                    }
                }
            }

            // Non-class types such as structs and interfaces always give false, because the walk
            // only runs for classes.
            return (FoundType != null);
        }

        // ---------------------------------------------------------
        public virtual void CopyPersistableParamsTo(ParamObject DstObj)
        {
            //check that they are the same type
            if (this.GetType() != DstObj.GetType())
            {
                // Copying only works between objects of the same runtime type, because the saved
                // XML is read back into the same member layout.
                TypeLoadException ex = new TypeLoadException("Can not copy to different types");
                throw (ex);
            }

            //save the object to an XmlElement and loadit back into the new object
            XmlDocument xmlDoc = new XmlDocument();
            // The copy is a serialize-then-load round trip, so only what XMLUtils saves is copied;
            // as a side effect SaveObject clears this object's HasChanged flag.
            XmlElement xmlObj = this.SaveObject(xmlDoc);
            // The destination raises its own single Before/After pair during LoadObject and ends
            // with HasChanged false.
            DstObj.LoadObject(xmlObj);
        }

        // ---------------------------------------------------------
        public virtual void LoadObject(XmlElement xmlObj)
        {
            // The whole load is one change bracket, so subscribers see one Before/After pair
            // instead of one per member; the return value is not checked, so a veto does not stop
            // the load.
            StartChange();
            XMLUtils.LoadObject(xmlObj, this);
            // Reset after loading because individual setters may mark the object dirty while the
            // XML is applied.
            this.HasChanged = false;
            // Runs after the values are in place but before EndChange, so subclass fix-ups are
            // finished before AfterParamObjChange fires.
            LoadComplete();
            EndChange();
        }

        // ---------------------------------------------------------
        public virtual void LoadObject(String fileName)
        {
            // A missing file is silently ignored and the object keeps its current values.
            if (File.Exists(fileName))
            {
                XmlDocument xDoc = new XmlDocument();
                using (XmlTextReader xmlr = new XmlTextReader(fileName))
                {
                    // With no resolver, external resources referenced by the XML are not fetched
                    // while parsing.
                    xmlr.XmlResolver = null;
                    xDoc.Load(xmlr);
                    xmlr.Close();
                }


                // Loads from the first PARAM element anywhere in the document, which is where
                // SaveObject(String) puts it, under DOCUMENT/OBJECT.
                XmlNodeList PARAMsList = xDoc.GetElementsByTagName("PARAM");
                if (PARAMsList != null)
                {
                    LoadObject((XmlElement)PARAMsList.Item(0));
                }
            }
        }

        // ---------------------------------------------------------
        public virtual void LoadObject(Stream fileStream)
        {
            // A null stream is ignored and nothing is loaded.
            if (fileStream != null)
            {
                XmlDocument xDoc = new XmlDocument();
                XmlTextReader xmlr = new XmlTextReader(fileStream);
                // As in the file overload, external resources are not resolved while the document
                // is parsed.
                xmlr.XmlResolver = null;
                xDoc.Load(xmlr);
                xmlr.Close();


                // Same lookup as the file overload: the first PARAM element in the document is
                // loaded.
                XmlNodeList PARAMsList = xDoc.GetElementsByTagName("PARAM");
                if (PARAMsList != null)
                {
                    LoadObject((XmlElement)PARAMsList.Item(0));
                }
            }
        }

        // ---------------------------------------------------------
        public virtual XmlElement SaveObject(XmlDocument xmlDocument)
        {

            // The dirty flag is cleared before serializing, so saving counts as bringing the
            // object up to date.
            this.HasChanged = false;
            // The returned PARAM element is created by the given document but not attached to it;
            // callers append it where they need it.
            XmlElement xmlObj = XMLUtils.SaveObject(xmlDocument, this, "PARAM", false);
            return xmlObj;
        }

        // ---------------------------------------------------------
        public virtual XmlElement SaveObject(String fileName)
        {
            // Stays null if anything fails, although a failure always ends in the rethrown
            // exception below.
            XmlElement paramElement = null;
            try
            {
                XmlDocument Dn = new XmlDocument();
                // Whitespace in values is kept when the document is written out.
                Dn.PreserveWhitespace = true;
                // The file layout is DOCUMENT > OBJECT > PARAM, and LoadObject(String) finds the
                // PARAM element again by tag name.
                XmlElement documentElem = Dn.CreateElement("DOCUMENT");
                Dn.AppendChild(documentElem);

                XmlElement objElem = Dn.CreateElement("OBJECT");
                documentElem.AppendChild(objElem);

                paramElement = this.SaveObject(Dn);
                objElem.AppendChild(paramElement);

                using (StreamWriter Fn = new StreamWriter(fileName))
                {
                    if (Fn != null)
                    {
                        // The declaration is written by hand because OuterXml of the document does
                        // not include one; StreamWriter writes UTF-8 by default, which matches it.
                        Fn.Write("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
                        Fn.Write(Dn.OuterXml);
                        Fn.Flush();
                        Fn.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is wrapped so the message names the file, with the original
                // exception kept as InnerException.
                throw (new Exception(String.Format("Exception saving file: {0}. ({1})", fileName, e.Message), e));
            }
            return paramElement;
        }

        // ---------------------------------------------------------
        public string GetClassName()
        {
            // Returns the short type name without namespace, taken from the runtime type of the
            // subclass.
            Type myType = GetType();
            return myType.Name;
        }

        // ---------------------------------------------------------
        public virtual bool HasChanged
        {
            // Virtual so subclasses can extend dirty tracking; SetParamValue and SetItemDefault
            // write through this property, whereas ClearDirtyBit writes the field directly.
            get
            {
                return IsObjectDirty;
            }
            set
            {
                IsObjectDirty = value;
            }
        }

        // ---------------------------------------------------------
        public virtual Object ChangeInfo
        {
            // Holds the name from the outermost StartChange; subclasses may override it to supply
            // richer change information.
            get
            {
                return m_ChangeInfo;
            }
            set
            {
                m_ChangeInfo = value;
            }
        }

        // ---------------------------------------------------------
        public Object ChildChangeEvent
        {
            // Set during a change bracket; EndChange copies it into the AfterParamObjChange args
            // and then clears it.
            get
            {
                return m_ChildChangeEvent;
            }
            set
            {
                m_ChildChangeEvent = value;
            }
        }

        // ---------------------------------------------------------
        public Object SendingObject
        {
            // Copied into the AfterParamObjChange args as SendingObject, then cleared by EndChange
            // once the event has fired.
            get
            {
                return m_SendingObject;
            }
            set
            {
                m_SendingObject = value;
            }
        }

        // ---------------------------------------------------------
        public bool DisableChangeNotification
        {
            get
            {
                return m_DisableChangeNotification;
            }
            set
            {
                // Only an actual change of value has an effect, so setting the same value twice
                // leaves the depth untouched.
                if (m_DisableChangeNotification != value)
                {
                    m_DisableChangeNotification = value;
                    if (m_DisableChangeNotification == false)
                    {//clear count to "hide" any outstanding
                        // Re-enabling resets the depth to zero, which forgets any brackets opened
                        // before notifications were turned off.
                        StartEndChangeCount = 0;
                    }
                }
            }
        }

        // ---------------------------------------------------------
        public void ClearDirtyBit()
        {
            // Writes the backing field directly, so an override of HasChanged is bypassed.
            this.IsObjectDirty = false;
        }

        // ---------------------------------------------------------
        public bool StartChange()
        {
            // Opens a bracket with an empty field name, for changes that are not tied to one
            // parameter.
            return StartChange("");
        }

        // ---------------------------------------------------------
        private bool StartChange(int IndexOfFieldToBeChanged)
        {
            // Turns a parameter index into its name; an index out of range, such as the -1 used by
            // SetAllDefault, gives an empty name.
            return StartChange(this.GetParamName(IndexOfFieldToBeChanged));
        }
        //---------------------------------------------------------
        public bool StartChange(String NameOfFieldToBeChanged)
        {
            // True unless a BeforeParamObjChange handler vetoes; nested calls and calls made while
            // notifications are disabled always return true.
            bool AllowChange = true;
            if (this.m_DisableChangeNotification == false)
            {
                // The post-increment compares the old depth, so only the call that opens the
                // outermost bracket records ChangeInfo and raises the event.
                if (StartEndChangeCount++ <= 0)
                {
                    ChangeInfo = NameOfFieldToBeChanged;
                    if (BeforeParamObjChange != null)
                    {
                        // All subscribers share this args object, so AllowChange reflects whatever
                        // it holds after the last handler has run.
                        ChangeEventArgs args = new ChangeEventArgs(ChangeInfo);
                        BeforeParamObjChange(this, args);
                        AllowChange = args.AllowChange;
                    }
                }
            }
            return AllowChange;
        }

        // ---------------------------------------------------------
        public void EndChange()
        {
            // The depth never goes below zero, so an extra EndChange cannot push it negative.
            if (StartEndChangeCount > 0)
            {
                StartEndChangeCount--;
            }
            if (this.m_DisableChangeNotification == false)
            {
                // An EndChange at depth zero still raises the event, because this check runs after
                // the guarded decrement; callers pair every StartChange with exactly one
                // EndChange, even when the change was vetoed.
                if ((StartEndChangeCount == 0) && (AfterParamObjChange != null))
                {
                    ChangeEventArgs args = new ChangeEventArgs(ChangeInfo);
                    args.ChildChangeEvent = m_ChildChangeEvent;
                    args.SendingObject = m_SendingObject;
                    AfterParamObjChange(this, args);
                    // Cleared only when the event is actually raised, so values set inside nested
                    // brackets reach the outermost notification.
                    m_SendingObject = null;
                    m_ChildChangeEvent = null;
                }
            }
        }

        // ---------------------------------------------------------
        public bool IsStartChangeDelegate()
        {
            // True when at least one handler is attached to BeforeParamObjChange.
            bool rValue = false;
            if (BeforeParamObjChange!=null)
            {
                rValue = true;
            }
            return rValue;
        }

        // ---------------------------------------------------------
        public bool IsEndChangeDelegate()
        {
            // True when at least one handler is attached to AfterParamObjChange.
            bool rValue = false;
            if (AfterParamObjChange != null)
            {
                rValue = true;
            }
            return rValue;
        }

		//---------------------------------------------------------
		public bool IsEndChangeSubscribed(Delegate delegateInQuestion)
		{
			// With no subscribers there is no invocation list to search.
			if (AfterParamObjChange == null) return false;

			// Delegate equality compares target and method, so a newly created delegate for the
			// same handler matches a subscribed one.
			Delegate[] ar = AfterParamObjChange.GetInvocationList();

			foreach (Delegate d in ar)
			{	if (d == delegateInQuestion)
					return true;
			}
			return false;
		}

        // ---------------------------------------------------------
        //helper function for GetStringFromFieldOrProperty
        private String ConvertObjectToString(object tempObj, String name)
        {
            // Empty string for a null value; this is what list and dictionary lookups return for a
            // missing item.
            String returnValue = "";
            ParamObject litemObj = tempObj as ParamObject;
            if (litemObj != null)
            {
                // For a nested object the path is cut after its first dot, so "Items[1].Gain" asks
                // the element for "Gain"; without a dot the full name is passed on and the child
                // cuts it at "[" itself.
                if (name.Contains('.'))
                {
                    name = name.Substring((name.IndexOf('.') + 1));
                }
                returnValue = litemObj.GetStringByName(name);
            }
            else
            {
                if (tempObj != null)
                {
                    // Non-ParamObject values use their own ToString formatting.
                    returnValue = tempObj.ToString();
                }
            }
            return returnValue;
        }
        
        // ---------------------------------------------------------
        //  This function returns the item at listIndex of an enumerable, or null.
        private object GetSpecifiedObjectFromEnumerable(object source, int listIndex)
        {
            // Returns the element at a zero-based position by walking the enumerator; a negative
            // or too large position, or a non-enumerable source, gives null.
            IEnumerable sourceEnumerable = source as IEnumerable;
            if (sourceEnumerable != null)
            {
                IEnumerator enumerator = sourceEnumerable.GetEnumerator();
                int index = 0;
                while (enumerator.MoveNext())
                {
                    if (index == listIndex)
                        return enumerator.Current;
                    index++;
                }
            }

            return null;
        }
        
        // ---------------------------------------------------------
        //  This function returns a index of item on list
        //  The index is a between '[' and ']'.
        private int GetArrayIndex(String name)
        {
            // -1 means "no index"; callers treat any negative result that way.
            int index = -1;
            // Uses the first "[" and the first "]"; for example "Items[2].Gain" takes the text "2"
            // and returns 2.
            if (name.Contains('[') && name.Contains(']'))
            {
                int findex = name.IndexOf('[') + 1;
                int lindex = name.IndexOf(']');
                string indexString = name.Substring(findex, (lindex - findex));
                int tempIndex;
                // Non-numeric text such as "Items[x]" fails to parse and leaves -1.
                if (Int32.TryParse(indexString, out tempIndex))
                {
                    index = tempIndex;
                }
            }
            return index;
        }

        // ---------------------------------------------------------
        /*  2014.09.09 modified to support list type as an param
         *  The specifiedObject can be a list type and return type must be a converted string
         *  It includes Dictionary and array type. 
         *  If param is a list type, it should has a index number such as 0,1,2 between '[' and ']' 
         *  There are two type of list delimiter. If the list has only one item, there is no delimeter
         *  If the list has multiple items, these items are separated by delimiter '\t' such as "AppID1\tAppID2\tAppID3"
         */
        private String GetStringFromFieldOrProperty(object specifiedObject, String name)
        {
            // Empty string for a null value, so a missing object and an empty value read the same.
            String returnValue = "";

            if (specifiedObject == null)
                return returnValue;

            Type tyia = specifiedObject.GetType();
            // Collections are recognised by a type name containing "List" or by being an array;
            // strings are neither and fall through to the other branches.
            if ((tyia.IsClass && tyia.ToString().IndexOf("List") >= 0) || tyia.IsArray)
            {
                // get length of param
                IEnumerable specifiedObjList = specifiedObject as IEnumerable;
                // Counts the items first, because a one-item collection can be read without an
                // index.
                IEnumerator specifiedObjEnumerator = specifiedObjList.GetEnumerator();
                int listItemCount = 0;
                while (specifiedObjEnumerator.MoveNext())
                {
                    listItemCount++;
                }
                int listIndex = GetArrayIndex(name);
                // Example: a list holding only "A" read as "Apps" returns "A" without needing
                // "Apps[0]".
                if (listIndex < 0 && listItemCount == 1)
                    listIndex = 0;

                if (listIndex >= 0)
                {
                    // With an index, one element is converted; an index past the end gives null
                    // and therefore an empty string.
                    object tempObj = GetSpecifiedObjectFromEnumerable(specifiedObject, listIndex);
                    returnValue = ConvertObjectToString(tempObj, name);
                }
                else
                {
                    // Without an index the items are joined with tabs, for example {1, 2, 3}
                    // becomes "1\t2\t3", matching the format SetStringByName splits.
                    string tempString = "";
                    specifiedObjEnumerator = specifiedObjList.GetEnumerator();
                    while (specifiedObjEnumerator.MoveNext())
                    {
                        tempString = ConvertObjectToString(specifiedObjEnumerator.Current, name);
                        returnValue = returnValue + tempString + "\t";
                    }
                    // Removes the tab added after the last item; an empty collection stays an
                    // empty string.
                    if (returnValue.Length > 0)
                    {
                        tempString = returnValue;
                        returnValue = tempString.Remove(tempString.Length - 1, 1);
                    }
                }
            }
            else if ((tyia.IsClass && tyia.ToString().IndexOf("Dictionary") >= 0))
            {
                if (name.Contains('.'))
                {
                    string key = name.Substring((name.IndexOf('.') + 1));
                    Dictionary<string, string> s = specifiedObject as Dictionary<string, string>;
                    if (s != null)
                    {
                        // For a missing key TryGetValue writes the default value, so the result is
                        // null rather than an empty string.
                        s.TryGetValue(key, out returnValue);
                    }
                    else
                    {
                        // Dictionaries with object values are converted through
                        // ConvertObjectToString, so nested ParamObject values are also reachable;
                        // other dictionary types return an empty string.
                        Dictionary<string, object> o = specifiedObject as Dictionary<string, object>;
                        if (o != null)
                        {
                            object tempObj = null;
                            o.TryGetValue(key, out tempObj);
                            returnValue = ConvertObjectToString(tempObj, name);
                        }
                    }
                }
            }
            else
            {
                // Scalars and nested ParamObjects are handled by ConvertObjectToString, which
                // follows the path into nested objects.
                returnValue = ConvertObjectToString(specifiedObject, name);
            }

            return returnValue;
        }

        /*	Desc:	This function gets a parameter as
                    a string by name.
                    The name is NOT case sensitive.
         * 
         *  2014.09.09 Added to support list type as an param
         */
        // ---------------------------------------------------------
        public String GetStringByName(String name)
        {
            // Reads a parameter by name, ignoring case, following list indices, dictionary keys
            // and nested object paths; an unknown name gives an empty string.
            FieldInfo[] FieldList;
            PropertyInfo[] PropertyList;

            String returnValue = "";

            bool sFlag = false;	//assume param not found
            FieldList = GetPublicFieldList();

            // Only the part before the first "." or "[" names a member of this object; the full
            // name is still passed on for the nested part.
            string tparaName = name;
            // use during nested list
            if (tparaName.Contains('.') || tparaName.Contains('['))
            {
                // Example: "Channels[1].Gain" gives the member name "Channels".
                int index = tparaName.IndexOfAny(new char[] { '.', '[' });
                tparaName = tparaName.Substring(0, index);
            }

            // Fields are searched before properties, so a field wins when a field and a property
            // share a name in different case.
            foreach (FieldInfo f in FieldList)
            {
                if (f.Name.Equals(tparaName, StringComparison.OrdinalIgnoreCase))
                {
                    // The value is read through reflection and formatted by
                    // GetStringFromFieldOrProperty using the full path.
                    returnValue = GetStringFromFieldOrProperty(f.GetValue(this), name);
                    sFlag = true;
                    break;
                }
            }

            if (!sFlag)
            {	//item not found in Fields - may be rescued
                // Properties are consulted only when no field matched.
                PropertyList = GetPublicPropertyList();
                foreach (PropertyInfo p in PropertyList)
                {	//if the item is a property
                    if (p.Name.Equals(tparaName, StringComparison.OrdinalIgnoreCase))
                    {
                        returnValue = GetStringFromFieldOrProperty(p.GetValue(this, null), name);
                        sFlag = true;

                        break;
                    }
                }
            }

            return returnValue;
        }

        // ---------------------------------------------------------
        //helper for SetStringByName
        private object ConvertSimpleType(System.Type ParamType, object setValue)
        {
            // Returns the converted value, or null when conversion is impossible; callers treat
            // null as failure.
            object set_value = null;
            
            // Any value can become a string through ToString.
            if (ParamType == typeof(System.String))
            {
                set_value = setValue.ToString();
            }
            else if (ParamType.IsValueType && !ParamType.IsEnum)
            {
                try
                {
                    // Convert.ChangeType with a null provider uses the current culture; for
                    // example "42" to Int32 gives 42, while "4.2" fails, is logged, and null is
                    // returned.
                    set_value = System.Convert.ChangeType(setValue, ParamType, null);
                }
                catch
                {
                    NorleriaUtilities.Logging.LogException();
                }
            }
            else if (ParamType.IsEnum)
            {
                if (setValue is string)
                {
                    try
                    {
                        // String values parse enum names ignoring case; Enum.Parse also accepts
                        // numeric text.
                        set_value = Enum.Parse(ParamType, (String)setValue, true);
                    }
                    catch
                    {
                        NorleriaUtilities.Logging.LogException();
                    }
                }
                else if (setValue.GetType() == ParamType)
                {
                    // A value that is already of the enum type is passed through unchanged.
                    set_value = setValue;
                }
            }
            else if (setValue.GetType() == ParamType)
            {
                // Other reference types are accepted only when the runtime type matches exactly;
                // subclasses and conversions are rejected.
                set_value = setValue;
            }
            return set_value;
        }

        /*	Desc:	This function sets a parameter by
                    setting as a string.
                    Name is not case sensitive.
         * 
         * 2014.09.09 added to support nested param
         * such as list or object type
         */
        // ---------------------------------------------------------
        public bool SetStringByName(String name, String setValue)
        {
            // Writes a parameter from text by name; returns false for an unknown name, a failed
            // conversion or a vetoed change.
            bool sFlag = true;  //assume param to be set OK

            // Only the part before the first "." or "[" names a member here, as in
            // GetStringByName.
            string tparaName = name;
            // use during nested list
            if (tparaName.Contains('.') || tparaName.Contains('['))
            {
                int index = tparaName.IndexOfAny(new char[] { '.', '[' });
                tparaName = tparaName.Substring(0, index);
            }

            // Unlike GetStringByName, the index lookup compares names exactly, so the case must
            // match the member name.
            int index2 = GetParamIndex(tparaName);
            if (index2 < 0)
            {
                return false;
            }
            Type ParamType = GetParamType(index2);

            if (ParamType == null)
            {
                return false;
            }

            object set_value;
            // Collections are recognised by a type name containing "List" or by being an array, as
            // in the getter.
            if (ParamType.ToString().IndexOf("List") >= 0 || ParamType.IsArray)
            {
                // get param as simple list
                object paramObj = GetParamValue(index2);
                // get length of list
                IEnumerable paramList = paramObj as IEnumerable;
                // The item count decides whether a plain name without an index targets the single
                // element.
                IEnumerator paramEnumerator = paramList.GetEnumerator();
                int ParamListCount = 0;
                while (paramEnumerator.MoveNext())
                {
                    ParamListCount++;
                }

                int paramListIndex = GetArrayIndex(name);
                // A one-item collection with text holding no tab is treated as index 0; text with
                // tabs always replaces the whole collection.
                if (paramListIndex < 0 && ParamListCount == 1 && !setValue.Contains('\t'))
                    paramListIndex = 0;

                Array paramArray = paramObj as Array;
                IList paramArrayList = paramObj as IList;

                // The element type comes from the array type, else from the runtime type of the
                // first element, else from the first generic argument, so an empty generic list
                // can still be filled.
                Type itemType = null;
                if (ParamType.HasElementType)
                {
                    itemType = ParamType.GetElementType();
                }
                else if (paramArrayList != null && paramArrayList.Count > 0)
                {
                    itemType = paramArrayList[0].GetType();
                }
                else if (ParamType.IsGenericType)
                {
                    itemType = ParamType.GetGenericArguments()[0];
                }

                // if index exist, this is single item.
                if (paramListIndex >= 0)
                {
                    // A single element is addressed; the value is written straight into the
                    // existing collection, so this path raises no change events and leaves
                    // HasChanged untouched.
                    object specifiedParamObj = GetSpecifiedObjectFromEnumerable(paramObj, paramListIndex);

                    // With a path into a ParamObject element, such as "Channels[0].Gain", the rest
                    // after the first dot is set on that element.
                    if (name.Contains('.') && specifiedParamObj as ParamObject != null)
                    {
                        ParamObject litemObj = specifiedParamObj as ParamObject;
                        tparaName = name.Substring((name.IndexOf('.') + 1));
                        sFlag = litemObj.SetStringByName(tparaName, setValue);
                    }
                    else
                    {
                        set_value = ConvertSimpleType(itemType, setValue);
                        if (set_value == null)
                        {
                            sFlag = false;
                        }
                        else
                        {
                            if (ParamType.IsArray)
                            {
                                // Arrays take the value at the given position; lists are assigned
                                // through their indexer.
                                paramArray.SetValue(set_value, paramListIndex);
                            }
                            else if (paramArrayList != null)
                            {
                                paramArrayList[paramListIndex] = set_value;
                            }
                        }
                    }

                }
                else
                {
                    // A whole-collection write: the text is split on tabs, for example "1\t2\t3"
                    // gives three items.
                    string[] paraItems = setValue.Split('\t');
                    foreach (string s in paraItems)
                    {
                        // Every item is converted first, so one failing item aborts the write
                        // before anything is changed.
                        object itm = ConvertSimpleType(itemType, s);
                        if (itm == null)
                        {
                            sFlag = false;
                            break;
                        }
                    }
                    if (sFlag)
                    {
                        if (ParamType.IsArray)
                        {
                            // Arrays keep their length: with "1\t2\t3" and an int[2], only the
                            // first two items are written and the third is dropped; a shorter text
                            // leaves later elements unchanged.
                            int numNew = paraItems.GetLength(0);
                            int numOld = paramArray.GetLength(0);
                            for (int i2 = 0; i2 < numNew; i2++)
                            {
                                if (i2 < numOld)
                                {
                                    paramArray.SetValue(ConvertSimpleType(itemType, paraItems[i2]), i2);
                                }
                            }
                        }
                        else
                        {
                            // Lists are cleared and refilled in place, then passed to
                            // SetParamValue, so change events fire and HasChanged is set.
                            paramArrayList.Clear();
                            foreach (string s in paraItems)
                            {
                                paramArrayList.Add(ConvertSimpleType(itemType, s));
                            }

                            sFlag = SetParamValue(index2, paramArrayList);
                        }
                    }
                }
            }
            else if ((ParamType.IsClass && ParamType.ToString().IndexOf("Dictionary") >= 0))
            {
                // Only Dictionary<string, string> is written, under the key after the first dot,
                // adding it if missing; this branch returns true even when nothing was written.
                if (name.Contains('.'))
                {
                    tparaName = name.Substring((name.IndexOf('.') + 1));

                    Dictionary<string, string> s = GetParamValue(index2) as Dictionary<string, string>;
                    if (s != null)
                    {
                        string tempVal;
                        if (!s.TryGetValue(tparaName, out tempVal))
                        {
                            s.Add(tparaName, setValue);
                        }
                        else
                        {
                            s[tparaName] = setValue;
                        }
                    }
                }
            }
            else
            {
                ParamObject litemObj = null;
                if (ParamType.IsClass || ParamType.IsInterface)
                {
                    // A nested ParamObject takes the rest of the path; with no dot the name is
                    // passed on unchanged, so the nested object looks up the same name.
                    litemObj = GetParamValue(index2) as ParamObject;
                }

                if (litemObj != null)
                {
                    if (name.Contains('.'))
                    {
                        tparaName = name.Substring((name.IndexOf('.') + 1));
                    }
                    sFlag = litemObj.SetStringByName(tparaName, setValue);
                }
                else
                {
                    // simple parameter
                    set_value = ConvertSimpleType(ParamType, setValue);
                    if (set_value != null)
                    {
                        sFlag = SetParamValue(index2, set_value);
                    }
                    else
                    {
                        sFlag = false;
                    }
                }
            }

            return sFlag;
        }
        
        /*	Desc:	This function gets a parameter as
                    a static type by name.
                    The name is NOT case sensitive.
                Return:	null if not found.

        NOTE:	This function will not normally be called.
         */
        // ---------------------------------------------------------
        public Object GetByName(String name)
        {

            // Like GetStringByName but returns the raw value (strings as text) instead of a
            // formatted string; names ignore case and an unknown name gives null.
            FieldInfo[] FieldList = GetPublicFieldList();
            PropertyInfo[] PropertyList;
            Object returnValue = null;

            bool sFlag = false;	//assume param not found

            // The member name is the part before the first "." or "[".
            string tparaName = name;
            // use during nested list
            if (tparaName.Contains('.') || tparaName.Contains('['))
            {
                int tindex = tparaName.IndexOfAny(new char[] { '.', '[' });
                tparaName = tparaName.Substring(0, tindex);
            }

            foreach (FieldInfo f in FieldList)
            {
                if (f.Name.Equals(tparaName, StringComparison.OrdinalIgnoreCase))
                {
                    //item found in Fields
                    if (f.FieldType == typeof(System.String))
                    {
                        object o = f.GetValue(this);
                        if (o != null)
                        {
                            returnValue = o.ToString();
                        }
                    }
                    else if (f.FieldType.BaseType == typeof(System.Array))
                    {
                        returnValue = f.GetValue(this);
                    }
                    else
                    {
                        ParamObject litemObj = null;
                        if (f.FieldType.IsClass || f.FieldType.IsInterface)
                        {
                            litemObj = f.GetValue(this) as ParamObject;
                        }
                        if (litemObj != null)
                        {
                            // For a nested ParamObject the rest of the path after the first dot is
                            // looked up there recursively.
                            if (name.Contains('.'))
                            {
                                tparaName = name.Substring((name.IndexOf('.') + 1));
                            }
                            returnValue = litemObj.GetByName(tparaName);
                        }
                        else
                        {
                            if (f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                            {
                                returnValue = Activator.CreateInstance(f.FieldType);
                            }
                            returnValue = f.GetValue(this);
                        }
                    }
                    sFlag = true;
                    break;
                }
            }

            if (!sFlag)
            {	//item not found in Fields - may be rescued
                // Properties are searched only when no field matched, using the same
                // case-insensitive comparison.
                PropertyList = GetPublicPropertyList();
                foreach (PropertyInfo p in PropertyList)
                {	//if the item is a property
                    if (p.Name.Equals(tparaName, StringComparison.OrdinalIgnoreCase))
                    {
                        ParamObject litemObj = null;
                        if (p.PropertyType.IsClass || p.PropertyType.IsInterface)
                        {
                            litemObj = p.GetValue(this, null) as ParamObject;
                        }
                        if (litemObj != null)
                        {
                            if (name.Contains('.'))
                            {
                                tparaName = name.Substring((name.IndexOf('.') + 1));
                            }
                            returnValue = litemObj.GetByName(tparaName);
                        }
                        else
                        {
                            if (!p.PropertyType.IsArray && p.PropertyType != typeof(System.String) && p.PropertyType.GetConstructor(Type.EmptyTypes) != null)
                            {
                                returnValue = Activator.CreateInstance(p.PropertyType);
                            }
                            returnValue = p.GetValue(this, null);
                        }
                        sFlag = true;

                        break;
                    }
                }
            }

            return returnValue;
        }

        /*	Desc:	This function sets a parameter by
                    setting as a object.
                Return:	true if the value is validated - might not be persistable but can be created
                false otherwise.

        NOTE:	This function will not normally be called.
         */
        // ---------------------------------------------------------
        public bool SetByName(String name, Object setValue)
        {

            // Exact-case lookup with no path support; the write goes through SetParamValue, so it
            // raises change events and may convert the value for properties.
            int Index = GetParamIndex(name);
            if (Index < 0)
            {
                return false;
            }

            return SetParamValue(Index, setValue);
        }

        // ---------------------------------------------------------
        private bool ValidateSimpleType(System.Type ParamType, Object Value)
        {
            // True only when the value converts to ParamType and the converted result has exactly
            // that runtime type; a null ParamType gives false.
            bool rValue;
            object canConvert = null;
            if (ParamType!=null)
            {
                // Example: Int32 with "7" converts to 7, an Int32, so the value is valid; "abc"
                // fails to convert and gives false.
                canConvert = ConvertSimpleType(ParamType, Value);
            }
            if (canConvert == null)
            {
                rValue = false;
            }
            else if (canConvert.GetType() == ParamType) //double check - important?
            {
                rValue = true;
            }
            else
            {
                rValue = false;
            }
            return rValue;
        }

        // ---------------------------------------------------------
        //  2014.10.02 added helper function for check legal value range. it's a similar function as  SetStringByName
        //  It supports nested list type state such as list in list of list
        private bool ValidateParamValue(object specifiedParam, String name, Object setValue)
        {
            // Checks a value against one parameter, given the parameter's current value and the
            // full path name; an unknown name gives false.
            bool rValue = false;
            // A parameter value that is itself a constraint object decides validity on its own.
            IConstraint ic = specifiedParam as IConstraint;
            if (ic != null)
            {
                rValue = ic.Validate( setValue );
            }
            else
            {
                ParamObject litemObj = specifiedParam as ParamObject;
                // Nested ParamObjects validate the rest of the path after the first dot through
                // their own IsParamValueValid.
                if (litemObj != null)
                {
                    if (name.Contains('.'))
                    {
                        name = name.Substring((name.IndexOf('.') + 1));
                    }
                    return litemObj.IsParamValueValid(name, setValue);
                }
                    
                // Otherwise the parameter is found again by its base name in this object.
                string tparaName = name;
                // use during nested list
                if (tparaName.Contains('.') || tparaName.Contains('['))
                {
                    int tindex = tparaName.IndexOfAny(new char[] { '.', '[' });
                    tparaName = tparaName.Substring(0, tindex);
                }

                // The index lookup is exact-case, like SetStringByName.
                int index = GetParamIndex(tparaName);
                if (index < 0)
                {
                    return false;
                }
                Type ParamType = GetParamType(index);

                // A value already of the declared type, with no nested path, is accepted without
                // further checks.
                if (!name.Contains('.') && ParamType == setValue.GetType())
                {
                    rValue = true;
                }
                else if (ParamType == typeof(System.String))
                {
                    rValue = setValue is string;
                }
                else if (ParamType.IsArray || ParamType.ToString().IndexOf("List") >= 0)
                {
                    // check whether it is an list
                    bool bIsStringToParse = false;
                    // Text with a tab is a whole-list value that is split and checked item by
                    // item.
                    if (setValue is string && ((string)setValue).Contains('\t'))
                    {
                        bIsStringToParse = true;
                    }

                    // get param 
                    object paramObj = GetParamValue(index);
                    IList paramArrayList = paramObj as IList; 
                    // get length of list 
                    int ParamListCount = 0;
                    // The length comes from the array dimension or the list count, as set up for
                    // the index check.
                    if (ParamType.IsArray)
                    {
                        Array paramArray = (Array)paramObj;
                        ParamListCount = paramArray.GetLength(0);
                    }
                    else
                    {
                        ParamListCount = paramArrayList.Count;
                    }

                    int listIndex = GetArrayIndex(name);
                    // if param is single item and input is a single item  - automatically assigned as index 0.
                    if (listIndex < 0 && ParamListCount == 1 && !bIsStringToParse)
                        listIndex = 0;

                    if (listIndex >= 0)
                    {
                        // get specified object
                        object specifiedParamObj = null;
                        if (ParamType.IsArray)
                        {
                            specifiedParamObj = ((Array)paramObj).GetValue(listIndex);
                        }
                        else
                        {
                            specifiedParamObj = GetSpecifiedObjectFromEnumerable(paramArrayList, listIndex);
                        }

                        // For a path into a ParamObject element the element validates the rest of
                        // the name itself.
                        if (name.Contains('.') && specifiedParamObj is ParamObject)
                        {
                            litemObj = specifiedParamObj as ParamObject;
                            name = name.Substring((name.IndexOf('.') + 1));
                            //check the value - some extra conditon required for List<X> types
                            return litemObj.IsParamValueValid(name, setValue);
                        }
                        else
                        {
                            // Otherwise the value must convert to the current element's own
                            // runtime type.
                            rValue = ValidateSimpleType(specifiedParamObj.GetType(), setValue);
                        }
                    }
                    else
                    {
                        // Unlike SetStringByName, no generic argument is consulted, so an empty
                        // List<T> leaves itemType null and validation gives false.
                        System.Type itemType = null;
                        if (ParamType.HasElementType)
                        {
                            itemType = ParamType.GetElementType();
                        }
                        else if (paramArrayList!=null && paramArrayList.Count > 0)
                        {
                            itemType = paramArrayList[0].GetType();
                        }

                        if (bIsStringToParse)
                        {
                            // Starts true and is ANDed with each item, so one item that fails
                            // conversion makes the whole list invalid.
                            rValue = true; //until we find non persistable...
                            string[] texts = ((String)setValue).Split('\t');
                            foreach (string s in texts)
                            {
                                rValue &= ValidateSimpleType(itemType, s);
                            }
                        }
                        else
                        {
                            rValue = ValidateSimpleType(itemType, setValue);
                        }
                    }
                }
                else if (ParamType.IsClass && ParamType.ToString().IndexOf("Dictionary") >= 0)
                {
                    // Only Dictionary<string, string> with a key path accepts a value, and only a
                    // string.
                    if (name.Contains('.'))
                    {
                        name = name.Substring((name.IndexOf('.') + 1));

                        Dictionary<string, string> s = GetParamValue(index) as Dictionary<string, string>;
                        if (s != null)
                        {
                            rValue = setValue is string;
                        }
                        else
                        {
                            rValue = false;
                        }
                    }
                    else
                    {
                        rValue = false;
                    }
                }
                else
                {
                    // Everything else must convert exactly to the declared type.
                    rValue = ValidateSimpleType(ParamType, setValue);
                }
            }
            return rValue;
        }
        /*
             *	Desc:	This function tests the validity of
                    a new parameter value and returns true
                    if it is legal, false otherwise
                 */
        public bool IsParamValueValid(string name, Object Value)
        {
            // Validates a candidate value by name; unlike the getters, the member name must match
            // in case exactly.
            FieldInfo[] FieldList;
            PropertyInfo[] PropertyList;
            bool rValue = false;

            bool sFlag = false; //assume param not found

            // As elsewhere, only the part before the first "." or "[" names the member.
            string tName = name;
            // use during nested list
            if (tName.Contains('.') || tName.Contains('['))
            {
                int tindex = tName.IndexOfAny(new char[] { '.', '[' });
                tName = tName.Substring(0, tindex);
            }

            FieldList = GetPublicFieldList();
            foreach (FieldInfo f in FieldList)
            {
                // Fields are checked first and validated through ValidateParamValue with their
                // current value.
                if (f.Name.Equals(tName))
                {
                    object specifiedParam = f.GetValue(this);
                    rValue = ValidateParamValue(specifiedParam, name, Value);
                    // item found in Fields
                    sFlag = true;
                    break;
                }
            }

            if (!sFlag)
            {	//item not found in Fields - may be rescued
                PropertyList = GetPublicPropertyList();
                foreach (PropertyInfo p in PropertyList)
                {	//if the item is a property
                    if (p.Name == tName)
                    {
                        //for these its simple - there should be an IConstraint on the class
                        object specifiedParam = p.GetValue(this, null);
                        // For non-array properties a companion field "m_" plus the property name
                        // that holds an IConstraint takes precedence over type checks.
                        if (!p.PropertyType.IsArray)
                        {
                            IConstraint oi = GetAssociatedFieldValue("m_" + p.Name, this) as IConstraint;
                            if (oi != null)
                            {
                                // just validate in the constraint - containing class depending on this...
                                rValue = oi.Validate(Value);
                                // The constraint alone decides; the loop stops at the first
                                // matching property.
                                break;
                            }
                            else
                            {
                                // no constraint - validate the value itself
                                rValue = ValidateParamValue(specifiedParam, name, Value);
                                break;
                            }
                        }
                        else
                        { 
                            // Array properties are validated element-wise or as a whole through
                            // ValidateParamValue.
                            rValue = ValidateParamValue(specifiedParam, name, Value);
                            break;
                        }
                    }
                }
            }
            // False when the name matches neither a field nor a property.
            return rValue;
        }

        /*
                A exhaustive search through the object and its params to ensure that they are valid.
         */
        public bool IsValid()
        {

            // Checks only properties, not fields; nested ParamObject properties are checked
            // recursively and array properties are skipped.
            PropertyInfo[] PropertyList;

            // Starts true and is ANDed, so one failing constraint anywhere makes the whole object
            // invalid.
            bool isValid = true;


            object param;

            PropertyList = GetPublicPropertyList();
            foreach (PropertyInfo p in PropertyList)
            {
                ParamObject litemObj = null;
                if (p.PropertyType.IsClass || p.PropertyType.IsInterface)
                {
                    litemObj = p.GetValue(this, null) as ParamObject;
                }

                if (litemObj != null)
                {
                    isValid &= litemObj.IsValid();
                }
                else if (!p.PropertyType.IsArray)
                {
                    try
                    {
                        if (p.PropertyType != typeof(System.String))
                        {
                            // For a non-string type without a public parameterless constructor
                            // this throws MissingMethodException, which the catch below logs
                            // before skipping the property.
                            param = Activator.CreateInstance(p.PropertyType);
                        }
                        param = p.GetValue(this, null);
                        // The companion "m_" field with an IConstraint decides the property's
                        // validity; without one the property counts as valid.
                        IConstraint oi = GetAssociatedFieldValue("m_" + p.Name, this) as IConstraint;
                        if (oi != null)
                        {
                            isValid &= oi.Validate(param);
                        }
                        else
                        {
                            // ASSUME VALID
                        }
                    }
                    catch (MissingMethodException)
                    {
                        //ignore - probably NA to display...
                        NorleriaUtilities.Logging.LogException();
                    }
                }
            }

            return isValid;
        }

        /*	Desc:	This function gets the number of
                    public fields and properties in the PARAM object.
         */
        // ---------------------------------------------------------
        public int GetParamCount()
        {
            // Size of the parameter index space: F field indices followed by P property indices.
            return (GetPublicFieldListCount() + GetPublicPropertyListCount());
        }

        /*	Desc:	This function gets the number of
                    fields and properties in the PARAM object that
                    are persistable
                 */
        // ---------------------------------------------------------
        public int GetPersistableParamCount()
        {
            // Counts attributes relevant to persistence, which need not equal GetParamCount.
            return (GetPersistableFieldCount() + GetPersistablePropertyCount());
        }

        // -------------------------------------------------------------
        private void GetFieldOrPropertyByIndex(int index, FieldInfo[] fieldList, PropertyInfo[] propList, out FieldInfo fi, out PropertyInfo pi)
        {
            // Maps a combined index to a field or property: with 3 fields and 2 properties, index
            // 1 is field 1, index 4 is property 1, and index 5 gives both outputs null.
            int FieldCount = fieldList.Length;

            fi = null;
            pi = null;

            // With no fields every index is treated as a property index.
            if (FieldCount > 0 && index < FieldCount)
            {
                if (index >= 0 && index < fieldList.Length)
                {
                    fi = fieldList[index];
                }
            }
            else
            {
                // Removes the field count so the index becomes a zero-based property position.
                index -= FieldCount;
                if (index >= 0 && index < propList.Length)
                {
                    pi = propList[index];
                }
            }
        }

        /*	Desc:	This function returns the data type
                    of a specified parameter.
         */
        // ---------------------------------------------------------
        public Type GetParamType(int index)
        {
            // Declared type of the parameter at an index, or null for an index out of range.
            Type t = null;

            FieldInfo fi;
            PropertyInfo pi;

            this.GetFieldOrPropertyByIndex(index, this.GetPublicFieldList(), this.GetPublicPropertyList(), out fi, out pi);
            if (fi != null)
            {
                t = fi.FieldType;
            }
            else if (pi != null)
            {
                t = pi.PropertyType;
            }

            return t;
        }

        //-------------------------------------------------------
        //what sort of type is the param?  Only works on properties
        public Type GetSpecialParamType(int index)
        {
            // Only properties can have a special type; their companion field "m_" plus the
            // property name supplies it.
            Type specialType = null;
            FieldInfo[] FieldList;
            PropertyInfo[] PropertyList;
            String FieldVarName;

            int FieldCount = GetPublicFieldListCount();
            // Indices that fall on fields always give null.
            if (FieldCount > 0 && index < FieldCount)
            {
                specialType = null;
            }
            else
            {
                index -= FieldCount;

                PropertyList = GetPublicPropertyList();
                if (index >= 0 && index < PropertyList.Length)
                {
                    // The companion field must match "m_" plus the property name exactly, in case
                    // too.
                    FieldVarName = "m_" + PropertyList[index].Name;
                    Type ft = GetType();
                    // GetFields on the runtime type does not return private fields declared in
                    // base classes, so such companions are not found.
                    FieldList = ft.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    foreach (FieldInfo f in FieldList)
                    {
                        if (f.Name == FieldVarName)
                        {
                            specialType = f.FieldType;
                            break;
                        }
                    }
                }
            }

            // Only companion fields declared exactly as Step, Range, Discrete, Any or the type
            // named ParamObj.Resource qualify; any other type, including subclasses of these,
            // gives null.
            if (specialType != null && specialType != typeof(Step) && specialType != typeof(Range) && specialType != typeof(Discrete) && specialType != typeof(Any) && specialType.ToString() != "ParamObj.Resource")
            {
                specialType = null;
            }

            return specialType;
        }

        //-------------------------------------------------------
        private Object GetAssociatedFieldValue(String name, Object paramObj)
        {
            // Returns the value of the instance field with exactly this name on paramObj, or null
            // when none exists.
            FieldInfo[] FieldList;
            Type ft = paramObj.GetType();		//do cast
            FieldList = ft.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

            for (int i = 0; i < FieldList.Length; i++)
            {
                if (FieldList[i].Name == name)
                {
                    Object o = FieldList[i].GetValue(paramObj);
                    return o;
                }
            }
            //ok this does not implement the full hierarchical search of the class tree - only searches
            //in immediate object
            return null;
        }

        /*	Desc:	This function returns the number of 
                    legal "values" the parameter can have.
                    This is only sensible to ask if the
                    parameter has settable legal values (Step,
                    Range or Discrete).  Step Range and Discrete
                    types are created verified and constrained
                    for set operations and must have the appropriate values.
                    If param type is something else return 0.
         */
        // -------------------------------------------------------------
        public int GetNumLegalValues(int index)
        {
            // Zero means "no enumerable set of legal values": a plain parameter, Any, Resource, a
            // non-integer Range, or an unmatched type.
            int NumLegalValues = 0;
            Type specialType = null, t = null;
            int FieldCount = 0;

            //get fields and properties

            FieldCount = GetPublicFieldListCount();

            // Only parameters with a special companion type have countable legal values.
            specialType = GetSpecialParamType(index);
            if (specialType != null)
            {
                t = GetParamType(index);

                // Converts the combined index into a property position to find the companion
                // field.
                index -= FieldCount;
                {
                    PropertyInfo[] PropertyList = GetPublicPropertyList();
                    String FieldVarName = "";
                    //do real parameters
                    if (index >= 0 && index < PropertyList.Length)
                    {
                        FieldVarName = "m_" + PropertyList[index].Name;
                    }

                    if (specialType == typeof(Step))
                    {
                        Step s = null;
                        s = GetAssociatedFieldValue(FieldVarName, this) as Step;
                        if (s != null)
                        {
                            if (t == typeof(System.Int16) || t == typeof(System.Int32))
                            {
                                // Step count is (max - min) / stepsize + 1 with integer division;
                                // for example min 0, max 10, stepsize 2 gives 6 values: 0, 2, 4,
                                // 6, 8, 10.
                                NumLegalValues = ((int)s.max - (int)s.min) / (int)s.stepsize + 1;
                            }
                            else if (t == typeof(System.UInt32))
                                NumLegalValues = (int)(((uint)s.max - (uint)s.min) / (uint)s.stepsize) + 1;
                            else if (t == typeof(System.UInt16))
                                NumLegalValues = ((ushort)s.max - (ushort)s.min) / (ushort)s.stepsize + 1;
                            else if (t == typeof(System.Single))
                            {
                                // Floating-point steps of zero give 0; otherwise the quotient is
                                // truncated, for example min 0, max 1, stepsize 0.3 gives
                                // (int)(3.33 + 1) = 4.
                                if (BasicMathOperations.BasicMathTools.IsZero((float)s.stepsize) == false)
                                {
                                    NumLegalValues = (int)(((float)s.max - (float)s.min) / (float)s.stepsize + 1);
                                }
                            }
                            else if (t == typeof(System.Double))
                            {
                                if (BasicMathOperations.BasicMathTools.IsZero((double)s.stepsize) == false)
                                {
                                    NumLegalValues = (int)(((double)s.max - (double)s.min) / (double)s.stepsize + 1);
                                }
                            }
                            else if (t == typeof(System.UInt64))
                                NumLegalValues = (int)(((ulong)s.max - (ulong)s.min) / (ulong)s.stepsize + 1);
                            else if (t == typeof(System.Int64))
                                NumLegalValues = (int)(((long)s.max - (long)s.min) / (long)s.stepsize + 1);
                        }
                    }
                    else if (specialType == typeof(Range))
                    {
                        Range r = null;
                        r = GetAssociatedFieldValue(FieldVarName, this) as Range;
                        if (r != null)
                        {
                            Boolean done = false;
                            if (t == typeof(System.Int16) || t == typeof(System.Int32))
                            {
                                // Range count is max - min, then adjusted below: plus one if
                                // inclusive, minus one if exclusive.
                                NumLegalValues = (int)r.max - (int)r.min;
                                done = true;
                            }
                            else if ((t == typeof(System.UInt16)) || (t == typeof(System.UInt32)))
                            {
                                NumLegalValues = (int)((uint)r.max - (uint)r.min);
                                done = true;
                            }
                            else if (t == typeof(System.Int64))
                            {
                                NumLegalValues = (int)((Int64)r.max - (Int64)r.min);
                                done = true;
                            }
                            else if (t == typeof(System.UInt64))
                            {
                                NumLegalValues = (int)((UInt64)r.max - (UInt64)r.min);
                                done = true;
                            }
                            if (done)
                            {
                                // Example: min 0, max 10 gives 11 values when inclusive (0..10)
                                // and 9 when exclusive (1..9).
                                if (r.inclusive)
                                {
                                    NumLegalValues++;
                                }
                                else
                                {
                                    NumLegalValues--;
                                }
                            }
                        }
                    }
                    else if (specialType == typeof(Discrete))
                    {
                        Discrete d = null;
                        d = GetAssociatedFieldValue(FieldVarName, this) as Discrete;
                        if (d != null)
                        {
                            // A Discrete parameter has exactly as many legal values as its value
                            // list.
                            NumLegalValues = d.valuelist.Count;
                        }
                    }
                    else if (specialType == typeof(Any))
                    {
                        // Any accepts every value, so no list can be enumerated.
                        NumLegalValues = 0; //zero means free  - could be anything
                    }
                    else if (specialType.ToString() == "ParamObj.Resource")
                    {
                        NumLegalValues = 0;
                    }
                }
            }
            return NumLegalValues;
        }

        /*	Desc:	This function gets the legal value at
                    the index position in the "container"
                 */
        // -------------------------------------------------------------
        public bool GetLegalValue(int param, int item, ref Object Value)
        {
            // Cleared first, so every failure path returns with Value null.
            Value = null;

            bool rValue = false;

            Type specialType = null, t = null;
            int FieldCount = 0;

            // Indices beyond the parameter count are rejected before any lookup.
            if (param >= GetParamCount())
            {
                return rValue;
            }

            FieldCount = GetPublicFieldListCount();

            specialType = GetSpecialParamType(param);
            if (specialType != null)
            {
                t = GetParamType(param);

                // The item position must be below the legal-value count, which also rejects every
                // item when the count is 0.
                if (item >= GetNumLegalValues(param))
                {
                    return rValue;
                }

                if (specialType == typeof(Step))
                {
                    // Set before the lookup, so a Step parameter whose declared type matches none
                    // of the branches returns true with Value null.
                    rValue = true;

                    param -= FieldCount;
                    Step s = null;
                    PropertyInfo[] PropertyList = GetPublicPropertyList();
                    if (param >= 0 && param < PropertyList.Length)
                    {
                        PropertyInfo getParam = PropertyList[param];
                        String FieldVarName = "m_" + getParam.Name;
                        s = GetAssociatedFieldValue(FieldVarName, this) as Step;
                    }

                    if ((s != null) && (t == typeof(System.Int16)))
                    {
                        // Step value at position item is min + stepsize × item; for example min 0,
                        // stepsize 2, item 3 gives 6.
                        Value = (Int16)((Int16)s.min + ((Int16)s.stepsize) * (Int16)item);
                    }
                    else if ((s != null) && (t == typeof(System.Int32)))
                    {
                        Value = ((Int32)s.min + ((Int32)s.stepsize) * item);
                    }
                    else if ((s != null) && (t == typeof(System.UInt16)))
                    {
                        Value = (UInt16)((UInt16)s.min + ((UInt16)s.stepsize) * (UInt16)item);
                    }
                    else if ((s != null) && (t == typeof(System.UInt32)))
                    {
                        Value = ((UInt32)s.min + ((UInt32)s.stepsize) * (UInt32)item);
                    }
                    else if ((s != null) && (t == typeof(System.Single)))
                    {
                        if (BasicMathOperations.BasicMathTools.IsZero((float)s.stepsize) == false)
                        {
                            Value = ((Single)s.min + ((Single)s.stepsize) * item);
                        }
                    }
                    else if ((s != null) && (t == typeof(System.Double)))
                    {
                        if (BasicMathOperations.BasicMathTools.IsZero((double)s.stepsize) == false)
                        {
                            Value = ((Double)s.min + ((Double)s.stepsize) * item);
                        }
                    }
                    else if ((s != null) && (t == typeof(System.Int64)))
                    {
                        Value = ((Int64)s.min + ((Int64)s.stepsize) * item);
                    }
                    else if ((s != null) && (t == typeof(System.UInt64)))
                    {
                        Value = ((UInt64)s.min + ((UInt64)s.stepsize) * (UInt64)item);
                    }
                }
                else if (specialType == typeof(Range))
                {
                    param -= FieldCount;
                    Range r = null;
                    PropertyInfo[] PropertyList = GetPublicPropertyList();
                    if (param >= 0 && param < PropertyList.Length)
                    {
                        String FieldVarName = "m_" + PropertyList[param].Name;
                        r = GetAssociatedFieldValue(FieldVarName, this) as Range;
                    }
                    if (r != null)
                    {
                        if (t == typeof(System.Int16) || t == typeof(System.Int32))
                        {
                            // Range values start at min, shifted by one when exclusive, matching
                            // the count; for example an exclusive range 0..10 maps items 0..8 to
                            // 1..9.
                            Value = ((Int32)r.min + item);
                            if (r.inclusive == false)
                            {
                                // Int16 ranges are returned as boxed Int32, so callers comparing
                                // with Equals must use Int32 values.
                                Value = (Int32)Value + 1;
                            }
                            rValue = true;
                        }
                        else if (t == typeof(System.UInt16) || t == typeof(System.UInt32))
                        {
                            // UInt16 ranges likewise come back as boxed UInt32.
                            Value = (UInt32)((UInt32)r.min + item);
                            if (r.inclusive == false)
                            {
                                Value = (UInt32)Value + 1;
                            }
                            rValue = true;
                        }
                        else if (t == typeof(System.Int64))
                        {
                            Value = ((Int64)r.min + item);
                            if (r.inclusive == false)
                            {
                                Value = (Int64)Value + 1;
                            }
                            rValue = true;
                        }
                        else if (t == typeof(System.UInt64))
                        {
                            Value = ((UInt64)r.min + (UInt64)item);
                            if (r.inclusive == false)
                            {
                                Value = (UInt64)Value + 1;
                            }
                            rValue = true;
                        }
                        else if (t == typeof(System.Single))
                        {
                            // Floating-point ranges cannot be enumerated; the count check above
                            // already rejects them.
                            rValue = false;
                        }
                        else if (t == typeof(System.Double))
                        {
                            rValue = false;
                        }
                    }

                }
                else if (specialType == typeof(Discrete))
                {
                    rValue = true;

                    param -= FieldCount;
                    Discrete d = null;
                    PropertyInfo[] PropertyList = GetPublicPropertyList();
                    if (param >= 0 && param < PropertyList.Length)
                    {
                        String FieldVarName = "m_" + PropertyList[param].Name;
                        d = GetAssociatedFieldValue(FieldVarName, this) as Discrete;
                    }
                    if (d != null)
                    {
                        if (item >= 0 && item < d.valuelist.Count)
                        {
                            // Discrete values are returned as stored in the value list.
                            Value = d.valuelist[item];
                        }
                    }
                }
                else if (specialType == typeof(Any))
                {
                    // Any has no enumerable values, so the call reports failure.
                    rValue = false; //why come here?
                }
                else if (specialType.ToString() != "ParamObj.Resource")
                {
                    Value = null;
                }
            }

            return rValue;
        }
        //-------------------------------------------------------
        //return value < 0 means error, otherwise returns index (could be anything for Any)
        public int GetLegalValueIndex(int param, object value)
        {
            // -1 when the parameter has no enumerable legal values or none is equal to the given
            // value.
            int retValue = -1;  //assume not found
            Object getLegalValue = null;
            int nl = GetNumLegalValues(param);
            if (nl > 0)
            {
                for (int i = 0; i < nl; i++)
                {
                    // Linear search by Equals, so the boxed types must match; a short value never
                    // equals the Int32 values returned for Int16 ranges.
                    if (
                        (GetLegalValue(param, i, ref getLegalValue) == true)
                        && value.Equals(getLegalValue)
                        )
                    {
                        retValue = i;
                        break;
                    }
                }
            }
            return retValue;
        }
        /*	Desc:	This function returns an arrayList
                    that describes the type and legal values
                    of a index'th persistable parameter.
        *			first row is special type if there is any
                    second row is the native type
        *			then the param and it value
                    then for special types default, set, and limits
                    are also returned.
                 */
        // ---------------------------------------------------------
        public ArrayList GetParamInfo(int index)
        {
            // Result layout: [special type, declared type, name, ...]; special types add current
            // value and default, then min, max, stepsize for Step; min, max, inclusive for Range;
            // count and value list for Discrete; nothing more for Any.
            ArrayList ItemList = new ArrayList();
            Type specialType = null, t = null;
            int FieldCount = 0;

            FieldCount = GetPublicFieldListCount();
            // Entry 0 is null for ordinary parameters, and callers use that to tell the two
            // layouts apart.
            ItemList.Add(specialType = GetSpecialParamType(index));
            ItemList.Add(t = GetParamType(index));

            if (specialType != null)
            {	 //special type

                // Special types exist only on properties, so the index becomes a property
                // position.
                index -= FieldCount;
                {
                    PropertyInfo[] PropertyList = GetPublicPropertyList();

                    String FieldVarName = "";
                    //do real parameters
                    if (index >= 0 && index < PropertyList.Length)
                    {
                        FieldVarName = "m_" + PropertyList[index].Name;
                    }

                    if (specialType == typeof(Step))
                    {
                        Step s = null;
                        s = GetAssociatedFieldValue(FieldVarName, this) as Step;

                        if (s != null)
                        {
                            // Entries are added only when the companion object exists; a missing
                            // one leaves just the two type entries.
                            ItemList.Add(PropertyList[index].Name);
                            ItemList.Add(s.Get());
                            ItemList.Add(s.GetDefault());
                            ItemList.Add(s.min);
                            ItemList.Add(s.max);
                            ItemList.Add(s.stepsize);
                        }

                    }
                    else if (specialType == typeof(Range))
                    {
                        Range r = null;
                        r = GetAssociatedFieldValue(FieldVarName, this) as Range;
                        if (r != null)
                        {
                            ItemList.Add(PropertyList[index].Name);
                            ItemList.Add(r.Get());
                            ItemList.Add(r.GetDefault());
                            ItemList.Add(r.min);
                            ItemList.Add(r.max);
                            ItemList.Add(r.inclusive);
                        }
                    }
                    else if (specialType == typeof(Discrete))
                    {
                        Discrete d = null;
                        d = GetAssociatedFieldValue(FieldVarName, this) as Discrete;
                        if (d != null)
                        {
                            ItemList.Add(PropertyList[index].Name);
                            ItemList.Add(d.Get());
                            ItemList.Add(d.GetDefault());
                            ItemList.Add(d.valuelist.Count);
                            ItemList.Add(d.valuelist);
                        }
                    }
                    else if (specialType == typeof(Any))
                    {
                        Any a = null;
                        a = GetAssociatedFieldValue(FieldVarName, this) as Any;
                        if (a != null)
                        {
                            ItemList.Add(PropertyList[index].Name);
                            ItemList.Add(a.Get());
                            ItemList.Add(a.GetDefault());
                        }
                    }
                    else if (specialType.ToString() != "ParamObj.Resource")
                    {
                        ItemList = null;
                    }
                }
            }
            else
            {	//All normal params
                // Ordinary parameters add their name and current value after the two type entries.
                ItemList.Add(GetParamName(index));
                ItemList.Add(GetParamValue(index));
            }

            return ItemList;
        }

        /*	Desc:	This function gets the name of a param and
                    returns it as a string.
                 */
        // ---------------------------------------------------------
        public String GetParamName(int index)
        {
            // Empty string for an index that names no field or property.
            String rValue = "";
            FieldInfo fi;
            PropertyInfo pi;

            this.GetFieldOrPropertyByIndex(index, this.GetPublicFieldList(), this.GetPublicPropertyList(), out fi, out pi);
            if (fi != null)
            {
                rValue = fi.Name;
            }
            else if (pi != null)
            {
                rValue = pi.Name;
            }

            return rValue;
        }

        /* Desc: Gets the param index by specifying the name.
         * Date: 20140917
        */
        // ---------------------------------------------------------
        public int GetParamIndex(String name)
        {
            // Exact-case search returning the combined index; the counter carries on from the
            // fields, so property k gets F + k, and -1 means not found.
            int rValue = -1;
            FieldInfo[] FieldList;
            PropertyInfo[] PropertyList;
            bool sFlag = false; //assume param not found

            int index = 0;
            FieldList = GetPublicFieldList();
            foreach (FieldInfo f in FieldList)
            {
                if (f.Name == name)
                {
                    //item found in Fields
                    sFlag = true;
                    break;
                }
                // Counted after the check, so the index is the matching position in the combined
                // space.
                index++;
            }

            if (!sFlag)
            {	//item not found in Fields - may be rescued
                PropertyList = GetPublicPropertyList();
                foreach (PropertyInfo p in PropertyList)
                {	//if the item is a property
                    if (p.Name == name)
                    {
                        sFlag = true;
                        break;
                    }
                    // Continues counting from the field count, giving property positions after
                    // every field.
                    index++;
                }
            }
            if (sFlag)
            {
                rValue = index;
            }
            return rValue;
        }

        /*	Desc:	This function gets the value of a param
                    as an object - the app must know what sort of
                    object is returned.
                 */
        // -------------------------------------------------------------
        public Object GetParamValue(int index)
        {
            // Null for an index out of range; strings are returned as text and other values as the
            // stored object.
            Object rValue = null;

            FieldInfo fi;
            PropertyInfo pi;

            this.GetFieldOrPropertyByIndex(index, this.GetPublicFieldList(), this.GetPublicPropertyList(), out fi, out pi);
            if (fi != null)
            {
                // String fields are returned through ToString; a null string stays null.
                if (fi.FieldType == typeof(System.String))
                {
                    object o = fi.GetValue(this);
                    if (o != null)
                        rValue = fi.GetValue(this).ToString();
                }
                else
                {
                    if (!fi.FieldType.IsInterface && fi.FieldType.BaseType != typeof(System.Array) && fi.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    {
                        rValue = Activator.CreateInstance(fi.FieldType);
                    }
                    rValue = fi.GetValue(this);
                }

            }
            else if (pi != null)
            {
                if (!pi.PropertyType.IsArray && pi.PropertyType != typeof(System.Drawing.Image))
                {
                    if (!pi.PropertyType.IsArray && pi.PropertyType != typeof(System.String) && !IsParamObject(pi.PropertyType) && !pi.PropertyType.IsInterface && pi.PropertyType.GetConstructor(Type.EmptyTypes) != null)
                    {
                        rValue = Activator.CreateInstance(pi.PropertyType);
                    }

                }
                // indexed properties can not be read via reflection without arguments
                ParameterInfo[] indexArgs = pi.GetIndexParameters();
                // Throws ArgumentException before reading, with a message listing each required
                // index parameter as "\t(type) name", one per line.
                if (indexArgs.Any())
                {
                    string errorMessage = string.Join(Environment.NewLine,
                                                      string.Format("The property '{0}.{1}' takes one or more parameters but none can be provided.", pi.DeclaringType.FullName, pi.Name),
                                                      "As such, it is not a valid target for the [Param], [AccessOnly], or [PersistOnly] attributes as it cannot be accessed via reflection.",
                                                      "Required Arguments:",
                                                      string.Join(Environment.NewLine, indexArgs.Select(parameter => string.Format("\t({0}) {1}", parameter.ParameterType, parameter.Name))));

                    throw new ArgumentException(errorMessage);
                }
                // Plain properties are read through their getter with no arguments.
                rValue = pi.GetValue(this, null);
            }

            return rValue;
        }

        /*	Desc:	This function sets the value of a param
                    as an object - the app must know what sort of
                    object to pass in.
                    It returns true if everything OK other false (nothing done)
                 */
        // -------------------------------------------------------------
        public bool SetParamValue(int index, Object Value)
        {
            // False for an index out of range or a vetoed change; otherwise the value is written
            // inside a change bracket.
            bool rValue = false;

            int FieldCount = GetPublicFieldListCount();
            if (FieldCount > 0 && index < FieldCount)
            {
                FieldInfo[] FieldList = GetPublicFieldList();
                if (index >= 0 && index < FieldList.Length)
                {
                    // The index is turned into the field name for ChangeInfo; HasChanged is set
                    // only if no handler vetoes.
                    if (StartChange(index))
                    {
                        this.HasChanged = true;
                        FieldList[index].SetValue(this, Value);
                        rValue = true;
                    }
                    // Called whether or not the change was allowed, to close the bracket that
                    // StartChange opened.
                    EndChange();
                }
            }
            else
            {
                // The combined index is kept for StartChange so the event reports the property's
                // name.
                int Index = index;
                index -= FieldCount;

                PropertyInfo[] PropertyList = GetPublicPropertyList();
                if (index >= 0 && index < PropertyList.Length)
                {
                    if (Value != null)
                    {
                        Type propType = PropertyList[index].PropertyType;
                        // A value that is not already assignable is converted with
                        // Convert.ChangeType, for example "5" to 5 for an Int32 property; a failed
                        // conversion throws before any event is raised.
                        if (!propType.IsInstanceOfType(Value) && Value.GetType() != propType)
                        {
                            Value = System.Convert.ChangeType(Value, propType);
                        }
                    }
                    // Same veto and bracket rules as the field path, with the property's setter
                    // doing the write.
                    if (StartChange(Index))
                    {
                        this.HasChanged = true;
                        PropertyList[index].SetValue(this, Value, null);
                        rValue = true;
                    }
                    EndChange();
                }
            }
            return rValue;
        }

        /*	Desc:	This function compares a param value
                    with a passed value.  It returns true if the comparison is valid or false.
                    If the comparison is non valid it returns with result=-2.
                    If the comparison is valid then -1 is "param<value;  0 is param=value and +1 is param>value
                 */
        public bool CompareParamValue(int index, Object Value, ref int result)
        {
            // Result conventions: -1, 0 or +1 (or another sign-carrying value from CompareTo) when
            // comparable; -2 with a false return when not.
            Type t = GetParamType(index);
            Object obj = GetParamValue(index);

            // Two nulls compare equal.
            if (obj == null && Value == null)
            {
                result = 0;
            }
            else if (obj == null && Value != null)
            {
                // Exactly one null makes the comparison invalid.
                result = -2;//pv < val
            }
            else if (obj != null && Value == null)
            {
                result = -2;//pv > val
            }
            else if (t == typeof(System.Boolean))
            {
                // Booleans are ordered false before true.
                result = Convert.ToBoolean(obj).CompareTo(Convert.ToBoolean(Value));
            }
            else if (t == typeof(System.String))
            {
                result = obj.ToString().CompareTo(Value);
            }
            else if (t == typeof(System.Int16))
            {
                // Int16 and UInt16 are widened to Int32 before comparing; for example 5 against 7
                // gives -1 and returns true.
                result = Convert.ToInt32(obj).CompareTo(Convert.ToInt32(Value));
            }
            else if (t == typeof(System.Int32))
            {
                result = Convert.ToInt32(obj).CompareTo(Convert.ToInt32(Value));
            }
            else if (t == typeof(System.Int64))
            {
                result = Convert.ToInt64(obj).CompareTo(Convert.ToInt64(Value));
            }
            else if (t == typeof(System.UInt16))
            {
                result = Convert.ToInt32(obj).CompareTo(Convert.ToInt32(Value));
            }
            else if (t == typeof(System.UInt32))
            {
                result = Convert.ToUInt32(obj).CompareTo(Convert.ToUInt32(Value));
            }
            else if (t == typeof(System.UInt64))
            {
                result = Convert.ToUInt64(obj).CompareTo(Convert.ToUInt64(Value));
            }
            else if (t == typeof(System.Single))
            {
                result = Convert.ToSingle(obj).CompareTo(Convert.ToSingle(Value));
            }
            else if (t == typeof(System.Double))
            {
                result = Convert.ToDouble(obj).CompareTo(Convert.ToDouble(Value));
            }
            else if (t != Value.GetType())
            {
                // Non-numeric values of a different runtime type cannot be compared.
                result = -2;		//incompatible types
            }
            else
            {
                // Generic lists and ArrayLists are compared element by element with Equals; equal
                // gives 0, anything else gives -2, since no ordering is defined.
                if (t.IsClass && (t.ToString().IndexOf("Generic.List") >= 0 || t.ToString().IndexOf("ArrayList") >= 0))
                {
                    bool same = true;
                    IList l1 = obj as IList;
                    IList l2 = Value as IList;
                    if (l1.Count == l2.Count)
                    {
                        for (int i = 0; (i < l1.Count) && same; i++)
                        {
                            same = l1[i].Equals(l2[i]);
                        }
                    }
                    else
                    {
                        same = false;
                    }
                    if (same)
                    {
                        result = 0;//setting
                    }
                    else
                    {
                        result = -2;//passed
                    }
                }
                else if (obj.Equals(Value))
                {
                    result = 0;//setting
                }
                else
                {
                    result = -2;//passed
                }
            }
            // Every -2 outcome is turned into a false return.
            if (result == -2)
            {
                return false;
            }

            return true;
        }

        /*	Desc:	This function sets an individual item
                    in a param to its default value.
                    Any items that are not "special" are
                    ignored and return false.
                    If success then true;
         */
        // -------------------------------------------------------------
        public bool SetItemDefault(int index)
        {

            // Resets one special parameter to its companion's default; plain parameters, Resource
            // parameters and indices out of range return false.
            bool rValue = false;
            Type specialType = null;
            int FieldCount = 0;

            //check valid
            if (index >= GetParamCount() || index < 0)
            {
                return rValue;
            }

            // The combined index is kept so the change events report the parameter's name.
            int originalIndex = index;
            FieldCount = GetPublicFieldListCount();

            // Only properties with a Step, Range, Discrete, Any or Resource companion qualify.
            specialType = GetSpecialParamType(index);
            if (specialType != null)
            {
                //do real parameters but not those that are writeonly or readonly, etc

                index -= FieldCount;

                PropertyInfo[] PropertyList = GetPublicPropertyList();
                String FieldVarName = "";
                //do real parameters

                if (index >= 0 && index < PropertyList.Length)
                {
                    FieldVarName = "m_" + PropertyList[index].Name;
                }

                if (specialType == typeof(Step))
                {
                    Step s = null;
                    s = GetAssociatedFieldValue(FieldVarName, this) as Step;
                    if (s != null)
                    {
                        if (StartChange(originalIndex))
                        {
                            this.HasChanged = true;
                            // The default is written into the companion object, not through the
                            // property setter; HasChanged is set before the write.
                            s.Set(s.GetDefault());
                            rValue = true;
                        }
                        // Closes the bracket even when a handler vetoed the reset.
                        EndChange();
                    }
                }
                else if (specialType == typeof(Range))
                {
                    Range r = null;
                    r = GetAssociatedFieldValue(FieldVarName, this) as Range;
                    if (r != null)
                    {
                        if (StartChange(originalIndex))
                        {
                            this.HasChanged = true;
                            r.Set(r.GetDefault());
                            rValue = true;
                        }
                        EndChange();
                    }
                }
                else if (specialType == typeof(Discrete))
                {
                    Discrete d = null;
                    d = GetAssociatedFieldValue(FieldVarName, this) as Discrete;
                    if (d != null)
                    {
                        if (StartChange(originalIndex))
                        {
                            this.HasChanged = true;
                            d.Set(d.GetDefault());
                            rValue = true;
                        }
                        EndChange();
                    }
                }
                else if (specialType == typeof(Any))
                {
                    Any a = null;
                    a = GetAssociatedFieldValue(FieldVarName, this) as Any;
                    if (a != null)
                    {
                        if (StartChange(originalIndex))
                        {
                            this.HasChanged = true;
                            a.Set(a.GetDefault());
                            rValue = true;
                        }
                        EndChange();
                    }
                }
            }

            return rValue;
        }

        /*	Desc:	This function sets all "Special" type params
                    to the DEFAULT values.
                 */
        // ---------------------------------------------------------
        public void SetAllDefault()
        {
            // The outer bracket uses an empty name, so the nested SetItemDefault brackets stay
            // silent and the whole reset raises one Before/After pair; the veto result is not
            // checked.
            StartChange(-1); //special type passed - will be checked early on in this StartChange and not sent    
                             //if set to default!

            Type h;
            int pCount = GetParamCount();
            for (int p = 0; p < pCount; p++)
            {
                h = GetParamType(p);	//all param full list - non persistable have no stepsize etc
                ParamObject litemObj = null;
                // Nested ParamObjects reset their own parameters and raise events through their
                // own counters.
                if (h.IsClass || h.IsInterface)
                {
                    litemObj = GetParamValue(p) as ParamObject;
                }
                if (litemObj != null)
                {
                    litemObj.SetAllDefault();
                }
                else
                {
                    // Anything without a special companion type is left as is, since
                    // SetItemDefault returns false for it.
                    SetItemDefault(p);
                }
            }
            // Closes the outer bracket, raising the single AfterParamObjChange for the reset.
            EndChange();
        }

        /*	Desc:	This function lists configurable parameters
                    This is not particularly useful as the ArrayList only
                    contains the names and there is no way to discern their
                    types etc - the simplest way to do this is to keep
                    calling GetParamInfo.
                 */
        // ---------------------------------------------------------
        public ArrayList ListParamNames()
        {
            // Names are listed in index order, fields first then properties.
            int pCount = GetParamCount();
            ArrayList ParamList = new ArrayList();

            for (int p = 0; p < pCount; p++)
            {
                ParamList.Add(GetParamName(p));
            }
            return ParamList;
        }

        /* Description - required to allow any post-load actions to take place that may not dependent on specific
         * ParamObject sub-class
         */
        public virtual void LoadComplete()
        {
        }

        //---------------------------------------------------------
        public virtual Object Clone()
        {
            Object NewParamObj;

            // Requires the runtime type to have a public parameterless constructor.
            Type t = this.GetType();		//Get actual object's type
            NewParamObj = Activator.CreateInstance(t);	//this is the OBJECT to be returned

            ParamObject NewPO = NewParamObj as ParamObject; //Recast object to parameter type - to allow copy - this will always be ok 
            // because this will always be a child of ParamObject - stop warnings...

            DeepCopyUtil.DeepCopyObject(this, NewParamObj);

            return NewPO;
        }

        //---------------------------------------------------------
        /*	Desc:	This function creates a new object of the same type
                    as the old one.
                    This is the exact same as Clone without copying the original object's
                    contents - a shallow clone if you like
                 */
        //---------------------------------------------------------
        public virtual Object CreateNewObject()
        {
            Object NewParamObj;

            Type t = this.GetType();		//Get actual object's type
            // A fresh instance from the parameterless constructor, with none of this object's
            // values.
            NewParamObj = Activator.CreateInstance(t);	//this is the OBJECT to be returned

            return NewParamObj;
        }

        //---------------------------------------------------------
        private FieldInfo[] GetReportableFieldList()
        {
            // Same two-pass, cached scheme as GetPublicFieldList, selecting ReportAttribute fields
            // for the report index space.
            if (m_cachedReportableFieldList != null)
            {
                return m_cachedReportableFieldList;
            }

            FieldInfo[] FieldList;
            Attribute[] FieldAttributes;

            Type myType = this.GetType();
            FieldList = myType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            int count = 0;
            foreach (FieldInfo fi in FieldList)
            {
                FieldAttributes = Attribute.GetCustomAttributes(fi);
                if (FieldAttributes.Length > 0)
                {
                    foreach (Attribute a in FieldAttributes)
                    {
                        // First pass counts one entry per ReportAttribute to size the array.
                        if (XMLUtils.CompareIgnoreNS(a.ToString(), "ReportAttribute"))
                        {
                            count++;
                        }
                    }
                }
            }

            m_cachedReportableFieldList = new FieldInfo[count];
            count = 0;
            foreach (FieldInfo fi in FieldList)
            {
                FieldAttributes = Attribute.GetCustomAttributes(fi);
                if (FieldAttributes.Length > 0)
                {
                    foreach (Attribute a in FieldAttributes)
                    {

                        // Second pass applies the same test so the array is exactly filled.
                        if (XMLUtils.CompareIgnoreNS(a.ToString(), "ReportAttribute"))
                        {
                            m_cachedReportableFieldList[count++] = fi;
                        }
                    }
                }
            }

            return m_cachedReportableFieldList;
        }

        /// <summary>
        /// Builds the report field cache if needed before returning its length.
        /// </summary>
        private int GetReportableFieldListCount()
        {
            if (m_cachedReportableFieldList == null)
            {
                this.GetReportableFieldList();
            }
            return m_cachedReportableFieldList.Length;
        }

        /// <summary>
        /// Builds the report property cache if needed before returning its length.
        /// </summary>
        private int GetReportablePropertyListCount()
        {
            if (m_cachedReportablePropertyList == null)
            {
                this.GetReportablePropertyList();
            }
            return m_cachedReportablePropertyList.Length;
        }

        /// <summary>
        /// Property half of the report index space, built and cached the same way as the field
        /// half.
        /// </summary>
        private PropertyInfo[] GetReportablePropertyList()
        {
            if (m_cachedReportablePropertyList != null)
            {
                return m_cachedReportablePropertyList;
            }

            PropertyInfo[] PropertyList;
            Attribute[] PropertyAttributes;

            Type myType = this.GetType();
            PropertyList = myType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetProperty);
            int count = 0;
            foreach (PropertyInfo pi in PropertyList)
            {
                PropertyAttributes = Attribute.GetCustomAttributes(pi);
                if (PropertyAttributes.Length > 0)
                {
                    foreach (Attribute a in PropertyAttributes)
                    {
                        if (XMLUtils.CompareIgnoreNS(a.ToString(), "ReportAttribute"))
                        {
                            count++;
                        }
                    }
                }
            }

            m_cachedReportablePropertyList = new PropertyInfo[count];
            count = 0;
            foreach (PropertyInfo pi in PropertyList)
            {
                PropertyAttributes = Attribute.GetCustomAttributes(pi);
                if (PropertyAttributes.Length > 0)
                {
                    foreach (Attribute a in PropertyAttributes)
                    {
                        if (XMLUtils.CompareIgnoreNS(a.ToString(), "ReportAttribute"))
                        {
                            m_cachedReportablePropertyList[count++] = pi;
                        }
                    }
                }
            }


            return m_cachedReportablePropertyList;
        }

        /// <summary>
        /// Size of the report index space, report fields first then report properties.
        /// </summary>
        virtual public int GetReportParamCount()
        {
            return (GetReportableFieldListCount() + GetReportablePropertyListCount());
        }

        //---------------------------------------------------------
        virtual public Type GetReportParamType(int index)
        {
            // Declared type of a report entry, or null for an index out of range.
            Type t = null;

            FieldInfo fi;
            PropertyInfo pi;

            this.GetFieldOrPropertyByIndex(index, this.GetReportableFieldList(), this.GetReportablePropertyList(), out fi, out pi);
            if (fi != null)
            {
                t = fi.FieldType;
            }
            else if (pi != null)
            {
                t = pi.PropertyType;
            }

            return t;
        }

        //---------------------------------------------------------
        //all params may have different format type and number of significant decimal digits
        virtual public int GetReportParamFormat(int index)
        {
            // Every report entry gets the same format value of 5 whatever the index; subclasses
            // override this to vary it.
            return 5;
        }

        //---------------------------------------------------------
        virtual public String GetReportParamName(int index)
        {
            // Name of a report entry, or empty for an index out of range.
            String rValue = "";

            FieldInfo fi;
            PropertyInfo pi;

            this.GetFieldOrPropertyByIndex(index, this.GetReportableFieldList(), this.GetReportablePropertyList(), out fi, out pi);
            if (fi != null)
            {
                rValue = fi.Name;
            }
            else if (pi != null)
            {
                rValue = pi.Name;
            }

            return rValue;
        }

        //---------------------------------------------------------
        virtual public int GetReportParamIndex(String name)
        {
            // Exact-case lookup over the report lists, returning field positions first and then F
            // + k for property k, or -1.
            int rValue = -1;
            FieldInfo[] FieldList;
            PropertyInfo[] PropertyList;
            bool sFlag = false; //assume param not found

            int index = 0;
            FieldList = GetReportableFieldList();
            foreach (FieldInfo f in FieldList)
            {
                if (f.Name == name)
                {
                    //item found in Fields
                    sFlag = true;
                    break;
                }
                index++;
            }

            if (!sFlag)
            {	//item not found in Fields - may be rescued
                PropertyList = GetReportablePropertyList();
                foreach (PropertyInfo p in PropertyList)
                {	//if the item is a property
                    if (p.Name == name)
                    {
                        sFlag = true;
                        break;
                    }
                    index++;
                }
            }
            if (sFlag)
            {
                rValue = index;
            }
            return rValue;
        }

        //---------------------------------------------------------
        virtual public Object GetReportParamValue(int index)
        {
            // Reads a report entry's value with the same conventions as GetParamValue: strings as
            // text, arrays as the stored array.
            Object rValue = null;

            FieldInfo fi;
            PropertyInfo pi;

            this.GetFieldOrPropertyByIndex(index, this.GetReportableFieldList(), this.GetReportablePropertyList(), out fi, out pi);
            if (fi != null)
            {
                // The type is compared by its name here, with the same effect as comparing with
                // typeof(String).
                if (fi.FieldType.ToString() == "System.String")
                {
                    object o = fi.GetValue(this);
                    if (o != null)
                        rValue = fi.GetValue(this).ToString();
                }
                else if (fi.FieldType.BaseType == typeof(System.Array))
                {
                    rValue = fi.GetValue(this);
                }
                else
                {
                    rValue = Activator.CreateInstance(fi.FieldType);
                    rValue = fi.GetValue(this);
                }

            }
            else if (pi != null)
            {
                if (!pi.PropertyType.IsArray && pi.PropertyType != typeof(System.String))
                {
                    rValue = Activator.CreateInstance(pi.PropertyType);
                }
                rValue = pi.GetValue(this, null);
            }

            return rValue;
        }

        //---------------------------------------------------------
        //what sort of type is the param?  Only works on properties
        virtual public System.Type GetSpecialReportParamType(int index)
        {
            // Same rules as GetSpecialParamType but for the report index space: only report
            // properties with an "m_" companion of an accepted type qualify.
            Type specialType = null;
            FieldInfo[] FieldList;
            PropertyInfo[] PropertyList;
            String FieldVarName;

            int FieldCount = GetReportableFieldListCount();
            if (FieldCount > 0 && index < FieldCount)
            {
                specialType = null;
            }
            else
            {
                index -= FieldCount;

                PropertyList = GetReportablePropertyList();
                if (index >= 0 && index < PropertyList.Length)
                {
                    FieldVarName = "m_" + PropertyList[index].Name;
                    Type ft = GetType();
                    FieldList = ft.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    foreach (FieldInfo f in FieldList)
                    {
                        if (f.Name == FieldVarName)
                        {
                            specialType = f.FieldType;
                            break;
                        }
                    }
                }
            }

            // Any companion type other than Step, Range, Discrete, Any or ParamObj.Resource is
            // treated as not special.
            if (specialType != null && specialType != typeof(Step) && specialType != typeof(Range) && specialType != typeof(Discrete) && specialType != typeof(Any) && specialType.ToString() != "ParamObj.Resource")
            {
                specialType = null;
            }

            return specialType;
        }

        //---------------------------------------------------------
        public virtual ReadOnlyCollection<IReportable> SubComponents
        {
            get
            {
                // The base class has no sub-components, so a new empty read-only collection is
                // returned on each call; subclasses override this.
                List<IReportable> componentList = new List<IReportable>();
                ReadOnlyCollection<IReportable> paramsList = new ReadOnlyCollection<IReportable>(componentList);

                return paramsList;
            }
        }
        //---------------------------------------------------------
        //long description of report
        virtual public System.String GetReportParamDescription(int index)
        {
            // Defaults to the member name; subclasses override this for a real description.
            String rValue = "";

            FieldInfo fi;
            PropertyInfo pi;

            this.GetFieldOrPropertyByIndex(index, this.GetReportableFieldList(), this.GetReportablePropertyList(), out fi, out pi);
            if (fi != null)
            {
                rValue = fi.Name;
            }
            else if (pi != null)
            {
                rValue = pi.Name;
            }

            return rValue;
        }

        //---------------------------------------------------------
        //this retuns a short description - probably used in the configurations pages to specify acquisition pulse etc
        virtual public String GetReportParamConfigDescription(int index)
        {
            // Also defaults to the member name unless a subclass overrides it.
            String rValue = "";

            FieldInfo fi;
            PropertyInfo pi;

            this.GetFieldOrPropertyByIndex(index, this.GetReportableFieldList(), this.GetReportablePropertyList(), out fi, out pi);
            if (fi != null)
            {
                rValue = fi.Name;
            }
            else if (pi != null)
            {
                rValue = pi.Name;
            }

            return rValue;
        }





        /// <summary>
        /// Matches parameter names against exclusion names for CompareAll, as a predicate for
        /// List.Exists.
        /// </summary>
        protected class FieldNameMatch
        {
            /// <summary>
            /// Lower-cased parameter name with any trailing list-element suffix removed.
            /// </summary>
            private string m_FieldName;
            /// <summary>
            /// The same name without a leading "m_", so exclusions can name either the field or the
            /// property it backs.
            /// </summary>
            private string m_MemberName;
            public string FieldName
            {
                get
                {
                    return m_FieldName;
                }
                set
                {
                    // Lower-cased so exclusions match in any case.
                    m_FieldName = value.ToLower();

                    // Names ending in "_" carry a list-element suffix: for "items_12_" the last
                    // two characters are dropped ("items_1") and then everything from the last
                    // underscore, leaving "items".
                    if (m_FieldName.EndsWith("_"))
                    {
                        //remove tailing _ and element number from name
                        m_FieldName = m_FieldName.Substring(0, m_FieldName.Length - 2);
                        m_FieldName = m_FieldName.Substring(0, m_FieldName.LastIndexOf('_'));
                    }

                    // Defaults to the full name when there is no "m_" prefix.
                    m_MemberName = m_FieldName;
                    if (m_FieldName.StartsWith("m_"))
                    {
                        //remove leading m_
                        m_MemberName = m_FieldName.Substring(2);
                    }
                }
            }

            public bool FieldCompare(string fn)
            {
                // Matches when the exclusion equals either form, ignoring case; for example "Gain"
                // matches a field named m_Gain.
                fn = fn.ToLower();
                return (m_FieldName == fn || m_MemberName == fn);
            }
        }
    }
}

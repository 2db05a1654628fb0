/*
 * Saves an object's marked fields and properties to XML and loads them back by reflection.
 * SaveObject and LoadObject walk the instance members, keep those IsPersistable accepts, and hand
 * each value to SaveValue or LoadValue, which call each other recursively. Objects deriving from a
 * class named ParamObject go back through SaveObject and LoadObject, arrays, dictionaries and
 * lists become child "Item" elements, and any other value becomes invariant-culture text. A "Type"
 * attribute records the runtime class where it differs from the declared one, and a "Null"
 * attribute marks null values. Attribute classes and base classes are matched by name, whatever
 * their namespace.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Xml;

namespace NorleriaUtilities
{
    public static class XMLUtils
    {
        /// <summary>
        /// Instance members only, public and non-public; private members declared in a base class
        /// are not returned by GetFields or GetProperties, so they are neither saved nor loaded for
        /// a subclass.
        /// </summary>
        private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // ---------------------------------------------------------
        // true where the names are equal or fullName is name behind a namespace
        public static bool CompareIgnoreNS(String fullName, String name)
        {
            // Example: "NorleriaDefines.ParamAttribute" matches "ParamAttribute" through the
            // ".ParamAttribute" suffix, but "XParamAttribute" does not, because of the dot.
            return fullName == name || fullName.EndsWith("." + name);
        }

        // ---------------------------------------------------------
        // returns a new element holding one child element per persistable member of obj;
        // recordType writes the object's own class into the element
        public static XmlElement SaveObject(XmlDocument xmlDoc, Object obj, String elementName, bool recordType)
        {
            XmlElement element = xmlDoc.CreateElement(elementName);
            // Nested ParamObject values always pass true here from SaveValue, so LoadValue can
            // rebuild their class; only the top-level caller chooses.
            if (recordType)
            {
                element.SetAttribute("Type", TypeName(obj.GetType()));
            }

            Type myType = obj.GetType();
            // Fields are written first, then properties; LoadObject finds children by name, so the
            // order does not matter on load.
            foreach (FieldInfo fi in myType.GetFields(MemberFlags))
            {
                if (IsPersistable(fi))
                {
                    element.AppendChild(SaveValue(xmlDoc, fi.Name, fi.GetValue(obj), fi.FieldType));
                }
            }
            foreach (PropertyInfo pi in myType.GetProperties(MemberFlags | BindingFlags.SetProperty))
            {
                if (IsPersistable(pi))
                {
                    element.AppendChild(SaveValue(xmlDoc, pi.Name, pi.GetValue(obj, null), pi.PropertyType));
                }
            }
            return element;
        }

        // ---------------------------------------------------------
        // sets each persistable member of obj from the child element of the same name
        public static void LoadObject(XmlElement xmlObj, Object obj)
        {
            Type myType = obj.GetType();
            foreach (FieldInfo fi in myType.GetFields(MemberFlags))
            {
                // The indexer returns the first child element with this name, or null; members
                // with no element keep their current value.
                XmlElement child = xmlObj[fi.Name];
                if (child != null && IsPersistable(fi))
                {
                    // The current value is passed so that a nested object of the same class is
                    // filled in place rather than replaced.
                    fi.SetValue(obj, LoadValue(child, fi.FieldType, fi.GetValue(obj)));
                }
            }
            foreach (PropertyInfo pi in myType.GetProperties(MemberFlags | BindingFlags.SetProperty))
            {
                XmlElement child = xmlObj[pi.Name];
                // Read-only properties are still saved by SaveObject but are skipped here.
                if (child != null && pi.CanWrite && IsPersistable(pi))
                {
                    pi.SetValue(obj, LoadValue(child, pi.PropertyType, pi.GetValue(obj, null)), null);
                }
            }
        }

        // ---------------------------------------------------------
        // [PersistOnly], or [Param] without [AccessOnly]
        private static bool IsPersistable(MemberInfo member)
        {
            // Example: [Param, AccessOnly] gives false, [PersistOnly] gives true, and [Param]
            // alone gives true. Attribute.ToString is the attribute's full class name.
            bool bParam = false, bPersistOnly = false, bAccOnly = false;
            foreach (Attribute a in Attribute.GetCustomAttributes(member))
            {
                string name = a.ToString();
                bParam |= CompareIgnoreNS(name, "ParamAttribute");
                bPersistOnly |= CompareIgnoreNS(name, "PersistOnlyAttribute");
                bAccOnly |= CompareIgnoreNS(name, "AccessOnlyAttribute");
            }
            return bPersistOnly || (bParam && !bAccOnly);
        }

        // ---------------------------------------------------------
        private static bool IsParamObject(Type varType)
        {
            // Walks the base chain, so "ParamObj.Tests.Settings" counts through its base
            // "ParamObj.ParamObject".
            for (Type ty = varType; ty != null; ty = ty.BaseType)
            {
                if (CompareIgnoreNS(ty.ToString(), "ParamObject"))
                {
                    return true;
                }
            }
            return false;
        }

        // ---------------------------------------------------------
        // the type argument at index of a generic collection, object for any other
        private static Type GetItemType(Type collectionType, int index)
        {
            // Example: List<int> at index 0 gives int, Dictionary<string, string> at index 1 gives
            // string, and a non-generic ArrayList gives object.
            Type[] args = collectionType.GetGenericArguments();
            return index < args.Length ? args[index] : typeof(Object);
        }

        // ---------------------------------------------------------
        // the class with its assembly, so that a load finds it before the assembly is loaded
        private static String TypeName(Type type)
        {
            // Gives "Namespace.Class, AssemblyName", with no version or key.
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }

        // ---------------------------------------------------------
        // the class named with its assembly, or a bare class name found in a loaded assembly
        private static Type FindType(String typeName)
        {
            // Type.GetType returns null rather than throwing when the name is not found; the loop
            // then tries each loaded assembly, and null comes back if none knows the name.
            Type named = Type.GetType(typeName);
            if (named != null)
            {
                return named;
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type found = assembly.GetType(typeName);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        // ---------------------------------------------------------
        private static XmlElement SaveValue(XmlDocument xmlDoc, String name, Object value, Type declaredType)
        {
            // The nested element is named after the member and always carries a Type attribute.
            if (value != null && IsParamObject(value.GetType()))
            {
                return SaveObject(xmlDoc, value, name, true);
            }

            XmlElement element = xmlDoc.CreateElement(name);
            if (value == null)
            {
                // LoadValue turns this marker straight back into null.
                element.SetAttribute("Null", "true");
                return element;
            }

            Type valueType = value.GetType();
            // Example: a field declared object that holds an int gets Type="System.Int32,
            // mscorlib"-style text; a List<int> field holding a List<int> gets no attribute.
            if (valueType != declaredType)
            {
                element.SetAttribute("Type", TypeName(valueType));
            }

            // Arrays are tested first, and dictionaries before lists, because arrays also
            // implement IList.
            if (valueType.IsArray)
            {
                foreach (Object item in (Array)value)
                {
                    element.AppendChild(SaveValue(xmlDoc, "Item", item, valueType.GetElementType()));
                }
            }
            else if (value is IDictionary)
            {
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    XmlElement item = SaveValue(xmlDoc, "Item", entry.Value, GetItemType(valueType, 1));
                    // The key is stored as invariant text and parsed back by ParseSimple as the
                    // first type argument.
                    item.SetAttribute("Key", Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                    element.AppendChild(item);
                }
            }
            else if (value is IList)
            {
                foreach (Object item in (IList)value)
                {
                    element.AppendChild(SaveValue(xmlDoc, "Item", item, GetItemType(valueType, 0)));
                }
            }
            else
            {
                // Example: 0.25 is written "0.25" in every culture, and Mode.Off is written "Off".
                element.InnerText = Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            return element;
        }

        // ---------------------------------------------------------
        // current is the member's value before the load: a nested object of the recorded class loads into it
        private static Object LoadValue(XmlElement element, Type declaredType, Object current)
        {
            // GetAttribute returns an empty string when the attribute is absent, so only an exact
            // "true" counts as null.
            if (element.GetAttribute("Null") == "true")
            {
                return null;
            }

            Type valueType = declaredType;
            if (element.HasAttribute("Type"))
            {
                // A recorded Type takes precedence over the declared type, and FindType gives null
                // for a name it cannot resolve.
                valueType = FindType(element.GetAttribute("Type"));
            }

            if (IsParamObject(valueType))
            {
                Object target = current;
                // The current object is reused only on an exact class match; otherwise Activator
                // needs a public parameterless constructor.
                if (target == null || target.GetType() != valueType)
                {
                    target = Activator.CreateInstance(valueType);
                }
                LoadObject(element, target);
                return target;
            }

            // Only direct children named "Item" are selected.
            XmlNodeList items = element.SelectNodes("Item");
            if (valueType.IsArray)
            {
                // The array length is the Item count, and each element loads with no current value
                // to reuse.
                Array array = Array.CreateInstance(valueType.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(LoadValue((XmlElement)items[i], valueType.GetElementType(), null), i);
                }
                return array;
            }
            if (typeof(IDictionary).IsAssignableFrom(valueType))
            {
                // A new dictionary always replaces the current one; Add throws on a duplicate key.
                IDictionary dict = (IDictionary)Activator.CreateInstance(valueType);
                foreach (XmlElement item in items)
                {
                    Object key = ParseSimple(item.GetAttribute("Key"), GetItemType(valueType, 0));
                    dict.Add(key, LoadValue(item, GetItemType(valueType, 1), null));
                }
                return dict;
            }
            if (typeof(IList).IsAssignableFrom(valueType))
            {
                // The list is also built anew, so items already in the current list are discarded,
                // not merged.
                IList list = (IList)Activator.CreateInstance(valueType);
                foreach (XmlElement item in items)
                {
                    list.Add(LoadValue(item, GetItemType(valueType, 0), null));
                }
                return list;
            }
            return ParseSimple(element.InnerText, valueType);
        }

        // ---------------------------------------------------------
        private static Object ParseSimple(String text, Type valueType)
        {
            if (valueType.IsEnum)
            {
                // Enum.Parse is case-sensitive here: "Off" parses, "off" throws.
                return Enum.Parse(valueType, text);
            }
            // A string target gets the text unchanged; empty or malformed text for a number throws
            // FormatException.
            return Convert.ChangeType(text, valueType, CultureInfo.InvariantCulture);
        }
    }
}

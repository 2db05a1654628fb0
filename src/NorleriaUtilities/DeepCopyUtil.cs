/*
 * Copies an object graph by reflection. DeepCopyObject writes each instance field declared along
 * the source's type chain into the destination, passing each value through CopyValue. CopyValue
 * shares some values as they are and rebuilds arrays, dictionaries and lists element by element.
 * For any other object it makes an uninitialised instance and recurses into DeepCopyObject. The
 * destination must be of the source's type or a derived one, because fields from the source's
 * chain are set on it.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace NorleriaUtilities
{
    public static class DeepCopyUtil
    {
        // ---------------------------------------------------------
        // copies every instance field of source, those of its base classes included, into destination;
        // event handlers are not copied
        public static void DeepCopyObject(Object source, Object destination)
        {
            // DeclaredOnly returns only the fields each type declares itself, so the climb up
            // BaseType is what reaches inherited private fields.
            for (Type ty = source.GetType(); ty != null; ty = ty.BaseType)
            {
                foreach (FieldInfo fi in ty.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // A delegate-typed field is left holding whatever the destination already had.
                    if (!typeof(Delegate).IsAssignableFrom(fi.FieldType))
                    {
                        fi.SetValue(destination, CopyValue(fi.GetValue(source)));
                    }
                }
            }
        }

        // ---------------------------------------------------------
        // strings, value types and reflection objects are shared, everything else is copied
        private static Object CopyValue(Object value)
        {
            if (value == null || value is String || value is MemberInfo || value.GetType().IsValueType)
            {
                return value;
            }

            Type valueType = value.GetType();
            if (valueType.IsArray)
            {
                Array source = (Array)value;
                // Clone gives an array of the same type and length; each slot is then overwritten
                // with a copy of its source element.
                Array array = (Array)source.Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(CopyValue(source.GetValue(i)), i);
                }
                return array;
            }
            // Tested before IList, so a type implementing both is rebuilt as a dictionary.
            if (value is IDictionary)
            {
                // A new instance of the same concrete type, made through its parameterless
                // constructor, is filled with copied keys and values.
                IDictionary dict = (IDictionary)Activator.CreateInstance(valueType);
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    dict.Add(CopyValue(entry.Key), CopyValue(entry.Value));
                }
                return dict;
            }
            if (value is IList)
            {
                IList list = (IList)Activator.CreateInstance(valueType);
                foreach (Object item in (IList)value)
                {
                    list.Add(CopyValue(item));
                }
                return list;
            }

            // constraint objects have no parameterless constructor
            Object copy = RuntimeHelpers.GetUninitializedObject(valueType);
            // GetUninitializedObject runs no constructor or field initialiser, so every field
            // comes only from this recursive copy.
            DeepCopyObject(value, copy);
            return copy;
        }
    }
}

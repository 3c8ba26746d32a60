/*
 * Reflection helpers that read attribute values from classes and properties. A sync table name
 * comes from the SQLite Table attribute on an entity's class, and a server table name prefers the
 * entity's ServerKeyName, falling back to that attribute name, then upper-cases it.
 */
using EldaTia.App.Core.DataModels;
using SQLite;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace EldaTia.App.Core.Helpers
{
    public static class Reflection
    {
        /// <summary>
        /// Returns null when the class has no Table attribute.
        /// </summary>
        public static string GetSyncTableName(IBaseSyncEntity table)
        {
            return GetClassAttributeValue<TableAttribute, string>(table.GetType(), (TableAttribute tab) => tab.Name);
        }

        public static string GetSyncServerTableName(IBaseSyncEntity table)
        {
            // Example: ServerKeyName null or empty and a class marked Table("orders") gives
            // ORDERS; when ServerKeyName is empty the class must carry a Table attribute, or
            // ToUpper is called on null and throws.
            string serverTable = table.ServerKeyName;

            if (string.IsNullOrEmpty(serverTable))
            {
                serverTable = GetSyncTableName(table);
            }

            return serverTable.ToUpper();
        }

        /// <summary>
        /// The expression body must be a direct property access such as x =&gt; x.Name; any other
        /// body fails the casts and throws InvalidCastException. Inherited attributes count, only
        /// the first match is used, and no match returns default(TValue).
        /// </summary>
        public static TValue GetPropertyAttributeValue<T, TOut, TAttribute, TValue>(Expression<Func<T, TOut>> propertyExpression, Func<TAttribute, TValue> valueSelector) where TAttribute : Attribute
        {
            TAttribute attr = ((PropertyInfo)((MemberExpression)propertyExpression.Body).Member)
                .GetCustomAttributes(typeof(TAttribute), true)
                .FirstOrDefault() as TAttribute;
            if (attr != null) return valueSelector(attr);
            return default;
        }

        public static TValue GetClassAttributeValue<TAttribute, TValue>(Type type, Func<TAttribute, TValue> valueSelector) where TAttribute : Attribute
        {
            // Inherited attributes count and only the first match is read; no match returns
            // default(TValue), which is null for strings.
            TAttribute attr = type.GetCustomAttributes(typeof(TAttribute), true)
                .FirstOrDefault() as TAttribute;
            if (attr != null) return valueSelector(attr);
            return default;
        }
    }
}

// Stand-in for ServiceStack.OrmLite's ServiceStack.DataAnnotations attributes, written from the callers in 013:
// [Alias] on model classes (table names) and [Ignore] on properties that are not stored.
using System;

namespace ServiceStack.DataAnnotations
{
    /// <summary>
    /// Gives the table name of a model class, or the column name of a property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class AliasAttribute : Attribute
    {
        public AliasAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// Keeps a property out of the table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreAttribute : Attribute
    {
    }
}

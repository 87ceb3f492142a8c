// Stand-in for ServiceStack.OrmLite's model definitions, written from the models in 013: the table is the class's
// [Alias] or name; the columns are its public read/write properties without [Ignore] (named by their [Alias] or
// name); the primary key is "Id", else the first column (Option.Key).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using ServiceStack.DataAnnotations;

namespace ServiceStack.OrmLite
{
    internal sealed class ModelDefinition
    {
        private static readonly ConcurrentDictionary<Type, ModelDefinition> Definitions = new ConcurrentDictionary<Type, ModelDefinition>();

        private readonly ConstructorInfo _constructor;
        private readonly object[] _constructorArguments;

        private ModelDefinition(Type type)
        {
            TableName = Quote(type.GetCustomAttribute<AliasAttribute>()?.Name ?? type.Name);
            Fields = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && !p.IsDefined(typeof(IgnoreAttribute), true))
                .ToList();
            PrimaryKey = Fields.FirstOrDefault(p => p.Name == "Id") ?? Fields[0];
            // A model may have only a constructor whose parameters are all optional (Option).
            _constructor = type.GetConstructors().First(c => c.GetParameters().All(p => p.IsOptional));
            _constructorArguments = _constructor.GetParameters().Select(p => p.DefaultValue).ToArray();
        }

        public static ModelDefinition Of<T>() => Definitions.GetOrAdd(typeof(T), t => new ModelDefinition(t));

        /// <summary>
        /// The quoted table name.
        /// </summary>
        public string TableName { get; }

        public List<PropertyInfo> Fields { get; }

        public PropertyInfo PrimaryKey { get; }

        public static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        public static string GetColumnName(PropertyInfo field) => field.GetCustomAttribute<AliasAttribute>()?.Name ?? field.Name;

        public T ReadRow<T>(IDataReader reader)
        {
            var row = (T)_constructor.Invoke(_constructorArguments);
            for (var i = 0; i < reader.FieldCount; i++)
            {
                var field = Fields.FirstOrDefault(p => string.Equals(GetColumnName(p), reader.GetName(i), StringComparison.OrdinalIgnoreCase));
                if (field != null && !reader.IsDBNull(i))
                    field.SetValue(row, SqliteOrmLiteDialectProvider.FromDbValue(reader.GetValue(i), field.PropertyType));
            }
            return row;
        }
    }
}

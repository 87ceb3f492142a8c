// Stand-in for ServiceStack.OrmLite's expression-to-SQL translation, written from the predicates the callers in 012
// write: column == value (a constant or a captured variable or member; a null value gives IS NULL) joined by &&.
// Values become command parameters. Any other form throws NotSupportedException.
using System;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace ServiceStack.OrmLite
{
    internal static class SqlExpression
    {
        /// <summary>
        /// Returns the WHERE condition for the predicate, adding its values to the command's parameters.
        /// </summary>
        public static string ToWhere<T>(Expression<Func<T, bool>> predicate, IDbCommand command)
        {
            return Visit(ModelDefinition.Of<T>(), predicate.Body, command);
        }

        private static string Visit(ModelDefinition model, Expression expression, IDbCommand command)
        {
            var binary = expression as BinaryExpression;
            if (binary?.NodeType == ExpressionType.AndAlso)
                return $"({Visit(model, binary.Left, command)} AND {Visit(model, binary.Right, command)})";
            if (binary?.NodeType == ExpressionType.Equal)
            {
                var field = GetField(model, binary.Left);
                var other = binary.Right;
                if (field == null)
                {
                    field = GetField(model, binary.Right);
                    other = binary.Left;
                }
                if (field == null)
                    throw new NotSupportedException("Unsupported predicate: " + expression);
                var value = Evaluate(other);
                var column = ModelDefinition.Quote(ModelDefinition.GetColumnName(field));
                if (value == null)
                    return column + " IS NULL";
                return column + " = " + AddParameter(command, SqliteOrmLiteDialectProvider.ToDbValue(value, field.PropertyType));
            }
            // Only && and == become SQL in this stub; any other form, such as ||, !=, < or a
            // method call like Contains, throws NotSupportedException here, unlike OrmLite, which
            // turns these into SQL as well.
            throw new NotSupportedException("Unsupported predicate: " + expression);
        }

        internal static string AddParameter(IDbCommand command, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = "@p" + command.Parameters.Count;
            parameter.Value = value;
            command.Parameters.Add(parameter);
            return parameter.ParameterName;
        }

        /// <summary>
        /// The model column that the expression reads (m.Column, possibly converted), or null.
        /// </summary>
        private static PropertyInfo GetField(ModelDefinition model, Expression expression)
        {
            while (expression.NodeType == ExpressionType.Convert)
                expression = ((UnaryExpression)expression).Operand;
            if (!(expression is MemberExpression member) || !(member.Expression is ParameterExpression))
                return null;
            return model.Fields.FirstOrDefault(p => p.Name == member.Member.Name)
                   ?? throw new NotSupportedException($"{member.Member.Name} is not a column.");
        }

        private static object Evaluate(Expression expression)
        {
            switch (expression)
            {
                case ConstantExpression constant:
                    return constant.Value;
                case ParameterExpression _:
                    throw new NotSupportedException("A value may not read the model: " + expression);
                case MemberExpression member when member.Member is FieldInfo field:
                    return field.GetValue(member.Expression == null ? null : Evaluate(member.Expression));
                case MemberExpression member when member.Member is PropertyInfo property:
                    return property.GetValue(member.Expression == null ? null : Evaluate(member.Expression));
                default:
                    return Expression.Lambda(expression).Compile().DynamicInvoke();
            }
        }
    }
}

// Stand-in for an Entity Framework 6 provider for PostgreSQL (none is served here): writes the
// SQL for the command trees that EF6 builds for the program and its migration history. Each
// relational step becomes a SELECT over the step below it, named by its binding variable.
using System;
using System.Data.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;

namespace EF6.Npgsql
{
    internal class SqlGenerator
    {
        // Where constants become parameters; without it they are written as literals.
        private readonly DbCommand _command;
        // The DML target, whose columns are named without a table.
        private string _target;

        public SqlGenerator(DbCommand command)
        {
            _command = command;
        }

        public static string Quote(string identifier)
        {
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        public string Generate(DbCommandTree tree)
        {
            var query = tree as DbQueryCommandTree;
            if (query != null)
            {
                return Select(query.Query);
            }
            var modification = (DbModificationCommandTree)tree;
            _target = modification.Target.VariableName;
            var table = Table(((DbScanExpression)modification.Target.Expression).Target);
            var insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                var clauses = insert.SetClauses.Cast<DbSetClause>().ToList();
                return "INSERT INTO " + table + " (" + string.Join(", ", clauses.Select(c => Scalar(c.Property))) +
                    ") VALUES (" + string.Join(", ", clauses.Select(c => Scalar(c.Value))) + ")" +
                    (insert.Returning == null ? "" : " RETURNING " + Columns(insert.Returning));
            }
            var update = tree as DbUpdateCommandTree;
            if (update != null)
            {
                return "UPDATE " + table + " SET " +
                    string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(c => Scalar(c.Property) + " = " + Scalar(c.Value))) +
                    " WHERE " + Scalar(update.Predicate);
            }
            return "DELETE FROM " + table + " WHERE " + Scalar(((DbDeleteCommandTree)tree).Predicate);
        }

        private static string Table(EntitySetBase set)
        {
            return Quote(set.Schema ?? set.EntityContainer.Name) + "." + Quote(set.Table ?? set.Name);
        }

        private string From(DbExpression input, string variable)
        {
            var scan = input as DbScanExpression;
            return " FROM " + (scan != null ? Table(scan.Target) : "(" + Select(input) + ")") + " AS " + Quote(variable);
        }

        /// <summary>
        /// A collection-valued expression as a SELECT statement.
        /// </summary>
        private string Select(DbExpression expression)
        {
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    return "SELECT * FROM " + Table(((DbScanExpression)expression).Target);
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)expression;
                    return "SELECT " + Columns(project.Projection) + From(project.Input.Expression, project.Input.VariableName);
                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)expression;
                    return "SELECT *" + From(filter.Input.Expression, filter.Input.VariableName) + " WHERE " + Scalar(filter.Predicate);
                case DbExpressionKind.Sort:
                    var sort = (DbSortExpression)expression;
                    return "SELECT *" + From(sort.Input.Expression, sort.Input.VariableName) + " ORDER BY " + string.Join(", ",
                        sort.SortOrder.Select(k => Scalar(k.Expression) + (k.Ascending ? " ASC" : " DESC")));
                case DbExpressionKind.Limit:
                    // Over a sort, the limit takes the first rows of that order in the same statement.
                    var limit = (DbLimitExpression)expression;
                    return Select(limit.Argument) + " LIMIT " + Scalar(limit.Limit);
                case DbExpressionKind.GroupBy:
                    // EF6 groups here only to count a whole input, so there are no keys.
                    var groupBy = (DbGroupByExpression)expression;
                    if (groupBy.Keys.Count > 0)
                    {
                        // A grouping with keys falls through to the throw below; Npgsql's EF6
                        // generator writes GROUP BY for it.
                        break;
                    }
                    var names = ((RowType)((CollectionType)groupBy.ResultType.EdmType).TypeUsage.EdmType).Properties;
                    return "SELECT " + string.Join(", ", groupBy.Aggregates.Select((aggregate, i) => Aggregate(aggregate) + " AS " + Quote(names[i].Name))) +
                        From(groupBy.Input.Expression, groupBy.Input.VariableName);
            }
            // Only scan, project, filter, sort, limit and keyless grouping are written, so joins,
            // unions, distinct and skip throw here; Npgsql's EF6 generator translates those.
            throw new NotSupportedException("Not translated: " + expression.ExpressionKind);
        }

        private string Columns(DbExpression row)
        {
            var properties = ((RowType)row.ResultType.EdmType).Properties;
            return string.Join(", ", ((DbNewInstanceExpression)row).Arguments.Select((argument, i) => Scalar(argument) + " AS " + Quote(properties[i].Name)));
        }

        private string Aggregate(DbAggregate aggregate)
        {
            var function = ((DbFunctionAggregate)aggregate).Function.Name;
            if (function != "Count")
            {
                // Only Count is written here; Npgsql's EF6 generator also writes aggregates such
                // as Sum, Max, Min and Avg.
                throw new NotSupportedException("Not translated: " + function);
            }
            // Count is an int, while PostgreSQL counts in bigint.
            return "CAST(COUNT(" + Scalar(aggregate.Arguments.Single()) + ") AS int4)";
        }

        private string Scalar(DbExpression expression)
        {
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.Constant:
                    return Value(((DbConstantExpression)expression).Value);
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)expression).ParameterName;
                case DbExpressionKind.VariableReference:
                    return Quote(((DbVariableReferenceExpression)expression).VariableName);
                case DbExpressionKind.Property:
                    var property = (DbPropertyExpression)expression;
                    var variable = property.Instance as DbVariableReferenceExpression;
                    return (variable != null && variable.VariableName == _target ? "" : Scalar(property.Instance) + ".") +
                        Quote(property.Property.Name);
                case DbExpressionKind.Equals:
                    var equals = (DbComparisonExpression)expression;
                    return "(" + Scalar(equals.Left) + " = " + Scalar(equals.Right) + ")";
                case DbExpressionKind.And:
                    var and = (DbAndExpression)expression;
                    return "(" + Scalar(and.Left) + " AND " + Scalar(and.Right) + ")";
            }
            // Only constants, nulls, parameters, variables, properties, equality and AND are
            // written, so OR, NOT, other comparisons, arithmetic and function calls throw here,
            // unlike in Npgsql's EF6 generator.
            throw new NotSupportedException("Not translated: " + expression.ExpressionKind);
        }

        private string Value(object value)
        {
            if (_command != null)
            {
                var parameter = _command.CreateParameter();
                parameter.ParameterName = "p" + _command.Parameters.Count;
                parameter.Value = value;
                _command.Parameters.Add(parameter);
                return "@" + parameter.ParameterName;
            }
            // Literals only for the migration history row, whose statement EF6 runs without parameters.
            var text = value as string;
            if (text != null)
            {
                return "'" + text.Replace("'", "''") + "'";
            }
            // Without a command, a value that is neither string nor byte[] fails this cast, while
            // Npgsql's EF6 generator writes literals for numbers, dates and booleans too.
            return "decode('" + BitConverter.ToString((byte[])value).Replace("-", "") + "', 'hex')";
        }
    }
}

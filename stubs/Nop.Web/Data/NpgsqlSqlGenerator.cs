// Stand-in for nopCommerce's SQL Server data layer: PostgreSQL SQL for the EF6 command trees
// that the plugins' statistics services produce (see NpgsqlProviderServices.cs).
using System;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using Npgsql;

namespace Nop.Data
{
    /// <summary>
    /// Turns EF6 command trees into PostgreSQL text on the given command: a query tree's parameters
    /// are added by bare name, then Select recurses through scans, projections, filters, sorts and
    /// limits, wrapping each non-scan input as an aliased subquery, while Scalar adds each constant
    /// as a new parameter named p plus the current count. Insert and update trees become single
    /// statements with an optional RETURNING list.
    /// </summary>
    internal class NpgsqlSqlGenerator
    {
        private readonly NpgsqlCommand _command;

        public NpgsqlSqlGenerator(NpgsqlCommand command)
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
                // parameters go on the command under their bare name, EF sets their values by it
                foreach (var parameter in query.Parameters)
                    _command.Parameters.Add(new NpgsqlParameter { ParameterName = parameter.Key });
                return Select(query.Query);
            }

            var insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                var clauses = insert.SetClauses.Cast<DbSetClause>().ToList();
                return string.Format("INSERT INTO {0} ({1}) VALUES ({2}){3}", Target(insert.Target),
                    string.Join(", ", clauses.Select(c => Quote(((DbPropertyExpression)c.Property).Property.Name))),
                    string.Join(", ", clauses.Select(c => Scalar(c.Value))), Returning(insert.Returning));
            }

            var update = tree as DbUpdateCommandTree;
            if (update != null)
            {
                return string.Format("UPDATE {0} SET {1} WHERE {2}{3}", Target(update.Target),
                    string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(c => Quote(((DbPropertyExpression)c.Property).Property.Name) + " = " + Scalar(c.Value))),
                    Scalar(update.Predicate), Returning(update.Returning));
            }

            // Delete and function command trees reach this throw; EF6's SQL Server provider, which
            // nopCommerce uses, generates SQL for both.
            throw new NotSupportedException(tree.GetType().Name);
        }

        private static string Table(DbExpression expression)
        {
            return Quote(((DbScanExpression)expression).Target.Table);
        }

        private static string Target(DbExpressionBinding target)
        {
            return Table(target.Expression) + " AS " + Quote(target.VariableName);
        }

        private string Returning(DbExpression returning)
        {
            return returning == null ? "" : " RETURNING " + Columns(returning);
        }

        private string From(DbExpressionBinding input)
        {
            var source = input.Expression is DbScanExpression ? Table(input.Expression) : "(" + Select(input.Expression) + ")";
            return source + " AS " + Quote(input.VariableName);
        }

        private string Select(DbExpression expression)
        {
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    return "SELECT * FROM " + Table(expression);
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)expression;
                    return "SELECT " + Columns(project.Projection) + " FROM " + From(project.Input);
                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)expression;
                    return "SELECT * FROM " + From(filter.Input) + " WHERE " + Scalar(filter.Predicate);
                case DbExpressionKind.Sort:
                    var sort = (DbSortExpression)expression;
                    return "SELECT * FROM " + From(sort.Input) + " ORDER BY "
                        + string.Join(", ", sort.SortOrder.Select(k => Scalar(k.Expression) + (k.Ascending ? "" : " DESC")));
                case DbExpressionKind.Limit:
                    var limit = (DbLimitExpression)expression;
                    return Select(limit.Argument) + " LIMIT " + Scalar(limit.Limit);
                default:
                    throw new NotSupportedException(expression.ExpressionKind.ToString());
            }
        }

        private string Columns(DbExpression projection)
        {
            var row = projection as DbNewInstanceExpression;
            if (row == null)
                return Scalar(projection);
            var properties = ((RowType)row.ResultType.EdmType).Properties;
            return string.Join(", ", row.Arguments.Select((argument, i) => Scalar(argument) + " AS " + Quote(properties[i].Name)));
        }

        private string Scalar(DbExpression expression)
        {
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.Property:
                    var property = (DbPropertyExpression)expression;
                    return Quote(((DbVariableReferenceExpression)property.Instance).VariableName) + "." + Quote(property.Property.Name);
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)expression).ParameterName;
                case DbExpressionKind.Constant:
                    var name = "p" + _command.Parameters.Count;
                    _command.Parameters.AddWithValue(name, ((DbConstantExpression)expression).Value);
                    return "@" + name;
                case DbExpressionKind.Equals:
                    var comparison = (DbComparisonExpression)expression;
                    return "(" + Scalar(comparison.Left) + " = " + Scalar(comparison.Right) + ")";
                default:
                    throw new NotSupportedException(expression.ExpressionKind.ToString());
            }
        }
    }
}

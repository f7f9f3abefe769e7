// Замена пакета MySql.Data.EntityFramework (не раздаётся реестром пакетов), написана для этого проекта:
// перевод деревьев команд EF6 (DbCommandTree) в SQL MySQL/MariaDB.
// Имена в обратных кавычках, без схемы и имени базы (UnitOfWork.ChangeDatabase переводит запросы на другую базу).
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using System.Text;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    internal class SqlGenerator
    {
        // Значение выражения: скаляр (текст SQL) или запись (поля по порядку свойств типа)
        private abstract class Val
        {
        }

        private sealed class Sc : Val
        {
            public readonly string Sql;
            public readonly bool IsColumn;
            public Sc(string sql, bool isColumn = false) { Sql = sql; IsColumn = isColumn; }
        }

        private sealed class Rec : Val
        {
            public readonly List<KeyValuePair<string, Val>> Fields = new List<KeyValuePair<string, Val>>();
            public Val this[string name] { get { return Fields.First(f => f.Key == name).Value; } }
            public Rec Add(string name, Val v) { Fields.Add(new KeyValuePair<string, Val>(name, v)); return this; }
        }

        // Строящийся SELECT; Output — как выглядят его строки (ещё не выписанный список выборки)
        private sealed class Sel
        {
            public string From;
            public bool FromIsJoin;
            public string Where, GroupBy, OrderBy, Limit;
            public bool Distinct, Grouped;
            public List<string> Keys; // столбцы ключа, пока FROM — одна таблица
            public Val Output;
        }

        private readonly Dictionary<string, Val> _env = new Dictionary<string, Val>();
        private int _alias;
        private List<MySqlParameter> _params;
        private bool _constantsAsParams;

        public string Generate(DbCommandTree tree, out List<MySqlParameter> parameters)
        {
            _params = parameters = new List<MySqlParameter>();
            if (tree is DbQueryCommandTree)
            {
                Val shape;
                return ToSql(Coll(((DbQueryCommandTree)tree).Query), null, out shape);
            }
            _constantsAsParams = true;
            if (tree is DbInsertCommandTree) return Insert((DbInsertCommandTree)tree);
            if (tree is DbUpdateCommandTree) return Update((DbUpdateCommandTree)tree);
            if (tree is DbDeleteCommandTree) return Delete((DbDeleteCommandTree)tree);
            throw new NotSupportedException("Команда " + tree.GetType().Name + " не поддерживается");
        }

        #region DML

        private Rec Target(DbExpressionBinding target, out string table, out EntitySetBase set)
        {
            set = ((DbScanExpression)target.Expression).Target;
            table = Q(TableName(set));
            var rec = new Rec();
            foreach (EdmMember m in set.ElementType.Members) rec.Add(m.Name, new Sc(Q(m.Name), true));
            _env[target.VariableName] = rec;
            return rec;
        }

        private string Insert(DbInsertCommandTree tree)
        {
            string table;
            EntitySetBase set;
            Target(tree.Target, out table, out set);
            var cols = new List<string>();
            var values = new List<string>();
            var byColumn = new Dictionary<string, string>();
            foreach (DbSetClause c in tree.SetClauses)
            {
                string col = ((DbPropertyExpression)c.Property).Property.Name;
                string v = S(c.Value);
                cols.Add(Q(col));
                values.Add(v);
                byColumn[col] = v;
            }
            var sb = new StringBuilder();
            sb.Append("INSERT INTO ").Append(table).Append(" (").Append(string.Join(", ", cols)).Append(") VALUES (")
              .Append(string.Join(", ", values)).Append(")");
            if (tree.Returning != null)
            {
                // ключ новой строки: заданные значения, а для автоинкремента — LAST_INSERT_ID()
                var keys = set.ElementType.KeyMembers.Select(k =>
                    Q(k.Name) + " = " + (byColumn.ContainsKey(k.Name) ? byColumn[k.Name] : "LAST_INSERT_ID()"));
                sb.Append(";\nSELECT ").Append(Columns(Expr(tree.Returning))).Append(" FROM ").Append(table)
                  .Append(" WHERE ").Append(string.Join(" AND ", keys));
            }
            return sb.ToString();
        }

        private string Update(DbUpdateCommandTree tree)
        {
            string table;
            EntitySetBase set;
            Target(tree.Target, out table, out set);
            var sets = tree.SetClauses.Cast<DbSetClause>()
                .Select(c => Q(((DbPropertyExpression)c.Property).Property.Name) + " = " + S(c.Value)).ToList();
            if (sets.Count == 0)
            {
                string k = Q(set.ElementType.KeyMembers[0].Name);
                sets.Add(k + " = " + k);
            }
            string where = S(tree.Predicate);
            string sql = "UPDATE " + table + " SET " + string.Join(", ", sets) + " WHERE " + where;
            if (tree.Returning != null)
                sql += ";\nSELECT " + Columns(Expr(tree.Returning)) + " FROM " + table + " WHERE ROW_COUNT() > 0 AND " + where;
            return sql;
        }

        private string Delete(DbDeleteCommandTree tree)
        {
            string table;
            EntitySetBase set;
            Target(tree.Target, out table, out set);
            return "DELETE FROM " + table + " WHERE " + S(tree.Predicate);
        }

        private string Columns(Val v)
        {
            var list = new List<string>();
            Flatten(v, (name, sc) => list.Add(sc.Sql));
            return string.Join(", ", list);
        }

        #endregion

        #region Коллекции

        private Sel Coll(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                {
                    var set = ((DbScanExpression)e).Target;
                    string alias = NewAlias();
                    var rec = new Rec();
                    foreach (EdmMember m in set.ElementType.Members) rec.Add(m.Name, new Sc(Q(alias) + "." + Q(m.Name), true));
                    var keys = set.ElementType.KeyMembers.Select(k => Q(alias) + "." + Q(k.Name)).ToList();
                    return new Sel { From = Q(TableName(set)) + " AS " + Q(alias), Output = rec, Keys = keys };
                }
                case DbExpressionKind.Filter:
                {
                    var f = (DbFilterExpression)e;
                    var s = Coll(f.Input.Expression);
                    if (s.Distinct || s.Limit != null || s.Grouped) s = Wrap(s);
                    s.Where = And(s.Where, With(f.Input.VariableName, s.Output, () => S(f.Predicate)));
                    return s;
                }
                case DbExpressionKind.Project:
                {
                    var p = (DbProjectExpression)e;
                    var s = Coll(p.Input.Expression);
                    if (s.Distinct) s = Wrap(s);
                    s.Output = With(p.Input.VariableName, s.Output, () => Expr(p.Projection));
                    return s;
                }
                case DbExpressionKind.Sort:
                {
                    var o = (DbSortExpression)e;
                    var s = Coll(o.Input.Expression);
                    if (s.Distinct || s.Limit != null) s = Wrap(s);
                    s.OrderBy = With(o.Input.VariableName, s.Output, () => OrderBy(o.SortOrder));
                    return s;
                }
                case DbExpressionKind.Limit:
                {
                    var l = (DbLimitExpression)e;
                    var s = Coll(l.Argument);
                    if (s.Limit != null) s = Wrap(s);
                    s.Limit = S(l.Limit);
                    return s;
                }
                case DbExpressionKind.Distinct:
                {
                    var s = Coll(((DbDistinctExpression)e).Argument);
                    if (s.Limit != null) s = Wrap(s);
                    s.Distinct = true;
                    s.OrderBy = null;
                    return s;
                }
                case DbExpressionKind.GroupBy:
                    return GroupBy((DbGroupByExpression)e);
                case DbExpressionKind.CrossJoin:
                {
                    var j = (DbCrossJoinExpression)e;
                    Sel s = null;
                    var rec = new Rec();
                    foreach (var b in j.Inputs)
                    {
                        var r = JoinInput(b.Expression, false);
                        rec.Add(b.VariableName, r.Output);
                        if (s == null) { s = r; continue; }
                        s.From += " CROSS JOIN " + Nest(r);
                        s.Where = And(s.Where, r.Where);
                    }
                    s.FromIsJoin = true;
                    s.Output = rec;
                    return s;
                }
                case DbExpressionKind.InnerJoin:
                case DbExpressionKind.LeftOuterJoin:
                {
                    var j = (DbJoinExpression)e;
                    bool left = e.ExpressionKind == DbExpressionKind.LeftOuterJoin;
                    var s = JoinInput(j.Left.Expression, false);
                    var r = JoinInput(j.Right.Expression, left);
                    string on = null;
                    With(j.Left.VariableName, s.Output, () => With(j.Right.VariableName, r.Output, () => on = S(j.JoinCondition)));
                    if (left)
                    {
                        s.From += " LEFT JOIN " + Nest(r) + " ON " + And(on, r.Where);
                    }
                    else
                    {
                        s.From += " INNER JOIN " + Nest(r) + " ON " + on;
                        s.Where = And(s.Where, r.Where);
                    }
                    s.FromIsJoin = true;
                    s.Output = new Rec().Add(j.Left.VariableName, s.Output).Add(j.Right.VariableName, r.Output);
                    return s;
                }
                case DbExpressionKind.CrossApply:
                case DbExpressionKind.OuterApply:
                    return Apply((DbApplyExpression)e);
                case DbExpressionKind.UnionAll:
                {
                    var u = (DbUnionAllExpression)e;
                    Val shape, ignored;
                    string sql = "(" + ToSql(Coll(u.Left), null, out shape) + ") UNION ALL (" + ToSql(Coll(u.Right), null, out ignored) + ")";
                    return Derived(sql, shape);
                }
                case DbExpressionKind.NewInstance:
                {
                    // коллекция из констант, напр. «SELECT 1 AS X» для запросов без таблицы
                    var parts = new List<string>();
                    Val first = null;
                    foreach (var a in ((DbNewInstanceExpression)e).Arguments)
                    {
                        Val shape;
                        parts.Add(ToSql(new Sel { Output = Expr(a) }, null, out shape));
                        if (first == null) first = shape;
                    }
                    return Derived(string.Join(" UNION ALL ", parts), first);
                }
                default:
                    throw new NotSupportedException("Выражение " + e.ExpressionKind + " не поддерживается");
            }
        }

        private Sel GroupBy(DbGroupByExpression g)
        {
            var s = Coll(g.Input.Expression);
            if (s.Distinct || s.Limit != null || s.Grouped) s = Wrap(s);
            s.OrderBy = null;
            var row = (RowType)((CollectionType)g.ResultType.EdmType).TypeUsage.EdmType;
            var rec = new Rec();
            var keys = new List<string>();
            int i = 0;
            With(g.Input.VariableName, s.Output, () => With(g.Input.GroupVariableName, s.Output, () =>
            {
                foreach (var k in g.Keys)
                {
                    string sql = S(k);
                    keys.Add(sql);
                    rec.Add(row.Properties[i++].Name, new Sc(sql));
                }
                foreach (var a in g.Aggregates)
                {
                    var fa = a as DbFunctionAggregate;
                    if (fa == null) throw new NotSupportedException("Агрегат " + a.GetType().Name + " не поддерживается");
                    rec.Add(row.Properties[i++].Name, new Sc(Aggregate(fa)));
                }
                return 0;
            }));
            s.GroupBy = keys.Count > 0 ? string.Join(", ", keys) : null;
            s.Grouped = true;
            s.Output = rec;
            return s;
        }

        private string Aggregate(DbFunctionAggregate a)
        {
            string name;
            switch (a.Function.Name)
            {
                case "Count":
                case "BigCount": name = "COUNT"; break;
                case "Sum": name = "SUM"; break;
                case "Max": name = "MAX"; break;
                case "Min": name = "MIN"; break;
                case "Avg": name = "AVG"; break;
                default: throw new NotSupportedException("Агрегат " + a.Function.Name + " не поддерживается");
            }
            return name + "(" + (a.Distinct ? "DISTINCT " : "") + string.Join(", ", a.Arguments.Select(S)) + ")";
        }

        // APPLY: в MariaDB нет LATERAL. Внутренний запрос не более чем из одной строки (LIMIT 1, агрегат без ключей)
        // даёт столбцы коррелированными подзапросами; прочий, связанный только условием WHERE, — соединением.
        private Sel Apply(DbApplyExpression ap)
        {
            bool outer = ap.ExpressionKind == DbExpressionKind.OuterApply;
            var s = JoinInput(ap.Input.Expression, false);
            Sel a = With(ap.Input.VariableName, s.Output, () => Coll(ap.Apply.Expression));
            Val aOut;
            if (a.Limit == "1" && !a.FromIsJoin && a.Keys != null && !a.Distinct && !a.Grouped)
            {
                // первая строка одной таблицы: соединение по ключу, выбранному коррелированным подзапросом
                string keys = string.Join(", ", a.Keys);
                a.OrderBy = a.OrderBy == null ? keys : a.OrderBy + ", " + keys;
                Val ignored;
                string sub = ToSql(a, keys, out ignored);
                s.From += (outer ? " LEFT JOIN " : " INNER JOIN ") + a.From + " ON "
                          + (a.Keys.Count == 1 ? keys : "(" + keys + ")") + " = (" + sub + ")";
                string own = a.Keys[0].Substring(0, a.Keys[0].IndexOf('.') + 1);
                aOut = outer ? Map(a.Output, sc => sc.IsColumn && sc.Sql.StartsWith(own) ? sc : new Sc("(CASE WHEN " + a.Keys[0] + " IS NULL THEN NULL ELSE " + sc.Sql + " END)")) : a.Output;
            }
            else if (a.Limit == "1" || (a.Grouped && a.GroupBy == null && a.Limit == null))
            {
                if (a.Limit == "1")
                {
                    // одинаковый порядок во всех подзапросах: добиваем порядок всеми столбцами
                    var cols = new List<string>();
                    Flatten(a.Output, (n, sc) => cols.Add(sc.Sql));
                    a.OrderBy = a.OrderBy == null ? string.Join(", ", cols) : a.OrderBy + ", " + string.Join(", ", cols);
                    if (!outer)
                    {
                        Val ignored;
                        s.Where = And(s.Where, "EXISTS (" + ToSql(a, "1", out ignored) + ")");
                    }
                }
                aOut = Map(a.Output, sc =>
                {
                    Val ignored;
                    return new Sc("(" + ToSql(a, sc.Sql, out ignored) + ")");
                });
            }
            else if (!a.Distinct && a.Limit == null && !a.Grouped && (!outer || AllColumns(a.Output)))
            {
                if (outer)
                {
                    s.From += " LEFT JOIN " + Nest(a) + " ON " + (a.Where ?? "1 = 1");
                }
                else
                {
                    s.From += " INNER JOIN " + Nest(a) + " ON " + (a.Where ?? "1 = 1");
                }
                aOut = a.Output;
            }
            else
            {
                throw new NotSupportedException("APPLY такого вида не поддерживается");
            }
            s.FromIsJoin = true;
            s.Output = new Rec().Add(ap.Input.VariableName, s.Output).Add(ap.Apply.VariableName, aOut);
            return s;
        }

        // Вход соединения; сторона, которая может оказаться NULL, сливается, только если выдаёт одни столбцы
        private Sel JoinInput(DbExpression e, bool nullable)
        {
            var s = Coll(e);
            if (s.Distinct || s.Limit != null || s.Grouped || (nullable && !AllColumns(s.Output))) s = Wrap(s);
            s.OrderBy = null;
            return s;
        }

        private static string Nest(Sel s)
        {
            return s.FromIsJoin ? "(" + s.From + ")" : s.From;
        }

        private static bool AllColumns(Val v)
        {
            bool all = true;
            Flatten(v, (n, sc) => all &= sc.IsColumn);
            return all;
        }

        private Sel Wrap(Sel s)
        {
            Val shape;
            return Derived(ToSql(s, null, out shape), shape);
        }

        private Sel Derived(string sql, Val shape)
        {
            string alias = NewAlias();
            return new Sel { From = "(" + sql + ") AS " + Q(alias), Output = Map(shape, sc => new Sc(Q(alias) + "." + Q(sc.Sql), true)) };
        }

        // Выписывает SELECT. column != null — вместо выборки Output один заданный столбец.
        // shape — Output, где у каждого скаляра вместо выражения имя его столбца.
        private static string ToSql(Sel s, string column, out Val shape)
        {
            var sb = new StringBuilder("SELECT ");
            if (s.Distinct) sb.Append("DISTINCT ");
            if (column != null)
            {
                sb.Append(column);
                shape = null;
            }
            else
            {
                var used = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                var cols = new List<string>();
                shape = MapNamed(s.Output, "C1", (name, sc) =>
                {
                    string n = name.Length > 50 ? name.Substring(0, 50) : name;
                    string u = n;
                    for (int i = 1; !used.Add(u); i++) u = n + i;
                    cols.Add(sc.Sql + " AS " + Q(u));
                    return new Sc(u);
                });
                sb.Append(string.Join(", ", cols));
            }
            if (s.From != null) sb.Append("\nFROM ").Append(s.From);
            if (s.Where != null) sb.Append("\nWHERE ").Append(s.Where);
            if (s.GroupBy != null) sb.Append("\nGROUP BY ").Append(s.GroupBy);
            if (s.OrderBy != null) sb.Append("\nORDER BY ").Append(s.OrderBy);
            if (s.Limit != null) sb.Append("\nLIMIT ").Append(s.Limit);
            return sb.ToString();
        }

        private string OrderBy(IEnumerable<DbSortClause> keys)
        {
            return string.Join(", ", keys.Select(k => S(k.Expression) + (k.Ascending ? "" : " DESC")));
        }

        #endregion

        #region Скалярные выражения

        private string S(DbExpression e)
        {
            var sc = Expr(e) as Sc;
            if (sc == null) throw new NotSupportedException("Ожидалось скалярное выражение: " + e.ExpressionKind);
            return sc.Sql;
        }

        private Val Expr(DbExpression e)
        {
            switch (e.ExpressionKind)
            {
                case DbExpressionKind.Constant:
                    return new Sc(Constant(((DbConstantExpression)e).Value));
                case DbExpressionKind.Null:
                    return new Sc("NULL");
                case DbExpressionKind.ParameterReference:
                    return new Sc("@" + ((DbParameterReferenceExpression)e).ParameterName);
                case DbExpressionKind.VariableReference:
                    return _env[((DbVariableReferenceExpression)e).VariableName];
                case DbExpressionKind.Property:
                {
                    var p = (DbPropertyExpression)e;
                    return ((Rec)Expr(p.Instance))[p.Property.Name];
                }
                case DbExpressionKind.NewInstance:
                {
                    var n = (DbNewInstanceExpression)e;
                    var st = n.ResultType.EdmType as StructuralType;
                    if (st == null) throw new NotSupportedException("Создание " + n.ResultType + " не поддерживается");
                    var rec = new Rec();
                    for (int i = 0; i < n.Arguments.Count; i++) rec.Add(st.Members[i].Name, Expr(n.Arguments[i]));
                    return rec;
                }
                case DbExpressionKind.Equals: return Binary(e, "=");
                case DbExpressionKind.NotEquals: return Binary(e, "<>");
                case DbExpressionKind.LessThan: return Binary(e, "<");
                case DbExpressionKind.LessThanOrEquals: return Binary(e, "<=");
                case DbExpressionKind.GreaterThan: return Binary(e, ">");
                case DbExpressionKind.GreaterThanOrEquals: return Binary(e, ">=");
                case DbExpressionKind.And: return Binary(e, "AND");
                case DbExpressionKind.Or: return Binary(e, "OR");
                case DbExpressionKind.Plus: return Binary(e, "+");
                case DbExpressionKind.Minus: return Binary(e, "-");
                case DbExpressionKind.Multiply: return Binary(e, "*");
                case DbExpressionKind.Divide: return Binary(e, IsInteger(e.ResultType) ? "DIV" : "/");
                case DbExpressionKind.Modulo: return Binary(e, "%");
                case DbExpressionKind.UnaryMinus:
                    return new Sc("(-" + S(((DbUnaryExpression)e).Argument) + ")");
                case DbExpressionKind.Not:
                {
                    var a = ((DbNotExpression)e).Argument;
                    if (a.ExpressionKind == DbExpressionKind.IsEmpty) return new Sc(Exists(((DbIsEmptyExpression)a).Argument));
                    return new Sc("(NOT " + S(a) + ")");
                }
                case DbExpressionKind.IsNull:
                    return new Sc("(" + S(((DbIsNullExpression)e).Argument) + " IS NULL)");
                case DbExpressionKind.Like:
                {
                    var l = (DbLikeExpression)e;
                    return new Sc("(" + S(l.Argument) + " LIKE " + S(l.Pattern)
                                  + (l.Escape.ExpressionKind == DbExpressionKind.Null ? "" : " ESCAPE " + S(l.Escape)) + ")");
                }
                case DbExpressionKind.In:
                {
                    var i = (DbInExpression)e;
                    return new Sc("(" + S(i.Item) + " IN (" + string.Join(", ", i.List.Select(S)) + "))");
                }
                case DbExpressionKind.Case:
                {
                    var c = (DbCaseExpression)e;
                    var sb = new StringBuilder("(CASE");
                    for (int i = 0; i < c.When.Count; i++) sb.Append(" WHEN ").Append(S(c.When[i])).Append(" THEN ").Append(S(c.Then[i]));
                    sb.Append(" ELSE ").Append(S(c.Else)).Append(" END)");
                    return new Sc(sb.ToString());
                }
                case DbExpressionKind.Cast:
                    return new Sc(Cast((DbCastExpression)e));
                case DbExpressionKind.Function:
                    return new Sc(Function((DbFunctionExpression)e));
                case DbExpressionKind.IsEmpty:
                    return new Sc("(NOT " + Exists(((DbIsEmptyExpression)e).Argument) + ")");
                case DbExpressionKind.Element:
                {
                    // скалярный подзапрос (по одному на столбец, если строка)
                    var s = Coll(((DbElementExpression)e).Argument);
                    return Map(s.Output, sc =>
                    {
                        Val ignored;
                        return new Sc("(" + ToSql(s, sc.Sql, out ignored) + ")");
                    });
                }
                default:
                    throw new NotSupportedException("Выражение " + e.ExpressionKind + " не поддерживается");
            }
        }

        private string Exists(DbExpression collection)
        {
            Val ignored;
            return "EXISTS (" + ToSql(Coll(collection), "1", out ignored) + ")";
        }

        private Sc Binary(DbExpression e, string op)
        {
            var b = (DbBinaryExpression)e;
            return new Sc("(" + S(b.Left) + " " + op + " " + S(b.Right) + ")");
        }

        private string Cast(DbCastExpression c)
        {
            if (c.Argument.ExpressionKind == DbExpressionKind.Null) return "NULL";
            string arg = S(c.Argument);
            var to = Kind(c.ResultType);
            if (to == Kind(c.Argument.ResultType) && to != PrimitiveTypeKind.Decimal) return arg;
            if (IsInteger(c.ResultType) && IsInteger(c.Argument.ResultType)) return arg; // целые MySQL и так сравнивает и складывает
            switch (to)
            {
                case PrimitiveTypeKind.String: return "CAST(" + arg + " AS CHAR)";
                case PrimitiveTypeKind.Guid: return "CAST(" + arg + " AS CHAR(36))";
                case PrimitiveTypeKind.Boolean: return "(" + arg + " <> 0)";
                case PrimitiveTypeKind.Byte:
                case PrimitiveTypeKind.SByte:
                case PrimitiveTypeKind.Int16:
                case PrimitiveTypeKind.Int32:
                case PrimitiveTypeKind.Int64: return "CAST(" + arg + " AS SIGNED)";
                case PrimitiveTypeKind.Decimal:
                {
                    Facet p, s;
                    string ps = c.ResultType.Facets.TryGetValue("Precision", false, out p) && p.Value is byte
                                && c.ResultType.Facets.TryGetValue("Scale", false, out s) && s.Value is byte
                        ? "(" + p.Value + ", " + s.Value + ")" : "(65, 30)";
                    return "CAST(" + arg + " AS DECIMAL" + ps + ")";
                }
                case PrimitiveTypeKind.Double:
                case PrimitiveTypeKind.Single: return "CAST(" + arg + " AS DOUBLE)";
                case PrimitiveTypeKind.DateTime: return "CAST(" + arg + " AS DATETIME(6))";
                case PrimitiveTypeKind.Time: return "CAST(" + arg + " AS TIME(6))";
                case PrimitiveTypeKind.Binary: return "CAST(" + arg + " AS BINARY)";
                default: throw new NotSupportedException("Приведение к " + to + " не поддерживается");
            }
        }

        private string Function(DbFunctionExpression f)
        {
            var args = f.Arguments.Select(S).ToList();
            if (f.Function.NamespaceName != "Edm") return f.Function.Name + "(" + string.Join(", ", args) + ")";
            switch (f.Function.Name)
            {
                case "ToLower": return "LOWER(" + args[0] + ")";
                case "ToUpper": return "UPPER(" + args[0] + ")";
                case "Trim": return "TRIM(" + args[0] + ")";
                case "LTrim": return "LTRIM(" + args[0] + ")";
                case "RTrim": return "RTRIM(" + args[0] + ")";
                case "Length": return "CHAR_LENGTH(" + args[0] + ")";
                case "Concat": return "CONCAT(" + args[0] + ", " + args[1] + ")";
                case "Substring": return "SUBSTRING(" + args[0] + ", " + args[1] + ", " + args[2] + ")";
                case "Left": return "LEFT(" + args[0] + ", " + args[1] + ")";
                case "Right": return "RIGHT(" + args[0] + ", " + args[1] + ")";
                case "Replace": return "REPLACE(" + args[0] + ", " + args[1] + ", " + args[2] + ")";
                case "Reverse": return "REVERSE(" + args[0] + ")";
                case "IndexOf": return "LOCATE(" + args[0] + ", " + args[1] + ")";
                case "Contains": return Like(args[0], f.Arguments[1], args[1], true, true);
                case "StartsWith": return Like(args[0], f.Arguments[1], args[1], false, true);
                case "EndsWith": return Like(args[0], f.Arguments[1], args[1], true, false);
                case "Year": return "YEAR(" + args[0] + ")";
                case "Month": return "MONTH(" + args[0] + ")";
                case "Day": return "DAYOFMONTH(" + args[0] + ")";
                case "Hour": return "HOUR(" + args[0] + ")";
                case "Minute": return "MINUTE(" + args[0] + ")";
                case "Second": return "SECOND(" + args[0] + ")";
                case "DayOfYear": return "DAYOFYEAR(" + args[0] + ")";
                case "TruncateTime": return "DATE(" + args[0] + ")";
                case "CurrentDateTime": return "NOW()";
                case "CurrentUtcDateTime": return "UTC_TIMESTAMP()";
                case "NewGuid": return "UUID()";
                case "Abs": return "ABS(" + args[0] + ")";
                case "Ceiling": return "CEILING(" + args[0] + ")";
                case "Floor": return "FLOOR(" + args[0] + ")";
                case "Round": return "ROUND(" + string.Join(", ", args) + ")";
                default: throw new NotSupportedException("Функция " + f.Function.Name + " не поддерживается");
            }
        }

        // LIKE для Contains/StartsWith/EndsWith: константа экранируется здесь, прочее — средствами SQL
        private string Like(string arg, DbExpression patternExpr, string pattern, bool anyBefore, bool anyAfter)
        {
            var c = patternExpr as DbConstantExpression;
            string p;
            if (c != null && !_constantsAsParams)
            {
                string v = ((string)c.Value).Replace("~", "~~").Replace("%", "~%").Replace("_", "~_");
                p = Constant((anyBefore ? "%" : "") + v + (anyAfter ? "%" : ""));
            }
            else
            {
                p = "CONCAT(" + (anyBefore ? "'%', " : "") + "REPLACE(REPLACE(REPLACE(" + pattern + ", '~', '~~'), '%', '~%'), '_', '~_')"
                    + (anyAfter ? ", '%'" : "") + ")";
            }
            return "(" + arg + " LIKE " + p + " ESCAPE '~')";
        }

        private string Constant(object v)
        {
            if (_constantsAsParams)
            {
                var p = new MySqlParameter("@p" + _params.Count, v is Enum ? Convert.ChangeType(v, Enum.GetUnderlyingType(v.GetType())) : v);
                _params.Add(p);
                return p.ParameterName;
            }
            var inv = CultureInfo.InvariantCulture;
            if (v is bool) return (bool)v ? "1" : "0";
            if (v is string) return "'" + ((string)v).Replace("\\", "\\\\").Replace("'", "''").Replace("\0", "\\0") + "'";
            if (v is Guid) return "'" + v + "'";
            if (v is DateTime) return "CAST('" + ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.ffffff", inv) + "' AS DATETIME(6))";
            if (v is TimeSpan)
            {
                var t = (TimeSpan)v;
                return "CAST('" + (t < TimeSpan.Zero ? "-" : "") + ((long)Math.Abs(t.TotalHours)).ToString(inv) + t.ToString("\\:mm\\:ss\\.ffffff", inv) + "' AS TIME(6))";
            }
            if (v is byte[]) return "X'" + BitConverter.ToString((byte[])v).Replace("-", "") + "'";
            if (v is double) return ((double)v).ToString("R", inv);
            if (v is float) return ((float)v).ToString("R", inv);
            if (v is Enum) v = Convert.ChangeType(v, Enum.GetUnderlyingType(v.GetType()));
            return Convert.ToString(v, inv);
        }

        #endregion

        #region Помощники

        internal static PrimitiveTypeKind Kind(TypeUsage t)
        {
            var en = t.EdmType as EnumType;
            if (en != null) return en.UnderlyingType.PrimitiveTypeKind;
            var p = t.EdmType as PrimitiveType;
            if (p == null) throw new NotSupportedException("Тип " + t + " не примитивный");
            return p.PrimitiveTypeKind;
        }

        private static bool IsInteger(TypeUsage t)
        {
            var k = Kind(t);
            return k == PrimitiveTypeKind.Byte || k == PrimitiveTypeKind.SByte || k == PrimitiveTypeKind.Int16
                   || k == PrimitiveTypeKind.Int32 || k == PrimitiveTypeKind.Int64;
        }

        private T With<T>(string variable, Val value, Func<T> f)
        {
            Val old;
            bool had = _env.TryGetValue(variable, out old);
            _env[variable] = value;
            try
            {
                return f();
            }
            finally
            {
                if (had) _env[variable] = old;
                else _env.Remove(variable);
            }
        }

        private static string And(string a, string b)
        {
            if (a == null) return b;
            if (b == null) return a;
            return "(" + a + " AND " + b + ")";
        }

        private string NewAlias()
        {
            return "t" + (++_alias);
        }

        private static string Q(string name)
        {
            return "`" + name.Replace("`", "``") + "`";
        }

        private static string TableName(EntitySetBase set)
        {
            MetadataProperty table;
            if (set.MetadataProperties.TryGetValue("Table", false, out table) && table.Value is string) return (string)table.Value;
            return set.Name;
        }

        private static void Flatten(Val v, Action<string, Sc> leaf)
        {
            MapNamed(v, "C1", (n, sc) => { leaf(n, sc); return sc; });
        }

        private static Val Map(Val v, Func<Sc, Sc> leaf)
        {
            return MapNamed(v, "C1", (n, sc) => leaf(sc));
        }

        private static Val MapNamed(Val v, string name, Func<string, Sc, Sc> leaf)
        {
            var sc = v as Sc;
            if (sc != null) return leaf(name, sc);
            var rec = new Rec();
            foreach (var f in ((Rec)v).Fields) rec.Add(f.Key, MapNamed(f.Value, f.Key, leaf));
            return rec;
        }

        #endregion
    }
}

// Stand-in for Microsoft SQL Server: runs T-SQL, parsed with ScriptDom, on SQLite. Procedures are
// kept in the table __procedures of each database; control flow and variables are run here, and
// each query is handed to SQLite with the T-SQL spellings it does not know rewritten.
using System.Globalization;
using System.Text;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServer
{
    internal enum ColType { Int, BigInt, Bit, Float, DateTime, NVarChar }

    internal class Column
    {
        public string Name;
        public ColType Type;
    }

    internal class Result
    {
        public readonly List<Column> Columns = new List<Column>();
        public readonly List<object[]> Rows = new List<object[]>();
    }

    internal interface IOutput
    {
        void ResultSet(Result result);
        void RowCount(long count);
    }

    internal class SqlError : Exception
    {
        public readonly int Number;
        public SqlError(int number, string message) : base(message) { Number = number; }
    }

    internal class Variable
    {
        public ColType Type;
        public object Value = DBNull.Value;
    }

    internal class Session : IDisposable
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        private readonly SqliteConnection _db;

        public Session(string dataFolder, string database)
        {
            string file = Path.Combine(dataFolder, string.Concat(database.Split(Path.GetInvalidFileNameChars())) + ".db");
            _db = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false }.ToString());
            _db.Open();
            _db.CreateFunction("__objname", (string name) => name == null ? null : name.Split('.').Last().Trim('[', ']', '"').ToLowerInvariant());
            NonQuery("PRAGMA journal_mode=WAL; PRAGMA busy_timeout=10000; " +
                     "CREATE TABLE IF NOT EXISTS __procedures (name TEXT PRIMARY KEY COLLATE NOCASE, definition TEXT NOT NULL); " +
                     "CREATE TEMP VIEW sys_objects AS SELECT name, lower(name) AS object_id, CASE type WHEN 'table' THEN 'U' ELSE 'V' END AS type " +
                     "FROM sqlite_master WHERE type IN ('table', 'view') UNION ALL SELECT name, lower(name), 'P' FROM __procedures", null);
        }

        public void Dispose() { _db.Dispose(); }

        #region Entry points

        /// <summary>
        /// Here every batch of the script shares one variable scope, so a variable declared before
        /// GO is still visible after it; SQL Server limits a variable to its batch. A RETURN
        /// outside a procedure also leaves this method as an exception, where SQL Server just ends
        /// the batch.
        /// </summary>
        public void ExecuteBatch(string sql, IOutput output)
        {
            TSqlScript script = Parse(sql);
            Dictionary<string, Variable> scope = new Dictionary<string, Variable>();
            foreach (TSqlBatch batch in script.Batches)
                foreach (TSqlStatement statement in batch.Statements)
                    Execute(statement, sql, scope, output);
        }

        /// <summary>
        /// Arguments arrive as plain values and the scope is discarded at the end. An OUTPUT
        /// parameter's final value therefore never reaches the caller, unlike in SQL Server.
        /// </summary>
        public void ExecuteProcedure(string name, List<KeyValuePair<string, object>> args, IOutput output)
        {
            string definition = null;
            using (SqliteCommand c = new SqliteCommand("SELECT definition FROM __procedures WHERE name = $n", _db))
            {
                c.Parameters.AddWithValue("$n", Unquote(name));
                definition = c.ExecuteScalar() as string;
            }
            if (definition == null) throw new SqlError(2812, string.Format("Could not find stored procedure '{0}'.", name));
            CreateProcedureStatement procedure = (CreateProcedureStatement)Parse(definition).Batches[0].Statements[0];
            Dictionary<string, Variable> scope = new Dictionary<string, Variable>();
            foreach (ProcedureParameter parameter in procedure.Parameters)
            {
                Variable v = new Variable { Type = TypeOf(parameter.DataType) };
                if (parameter.Value != null) v.Value = Convert(Evaluate(parameter.Value, scope), v.Type);
                scope[parameter.VariableName.Value.ToLowerInvariant()] = v;
            }
            // An argument with no name is bound by position, as long as no named one came before it.
            HashSet<string> given = new HashSet<string>();
            bool named = false;
            for (int i = 0; i < args.Count; i++)
            {
                string key;
                if (string.IsNullOrEmpty(args[i].Key))
                {
                    if (named) throw new SqlError(119, string.Format("Must pass parameter number {0} and subsequent parameters as '@name = value'. After the form '@name = value' has been used, all subsequent parameters must be passed in the form '@name = value'.", i + 1));
                    if (i >= procedure.Parameters.Count) throw new SqlError(8144, string.Format("Procedure or function {0} has too many arguments specified.", name));
                    key = procedure.Parameters[i].VariableName.Value.ToLowerInvariant();
                }
                else
                {
                    named = true;
                    key = args[i].Key.ToLowerInvariant();
                    if (!scope.ContainsKey(key)) throw new SqlError(8145, string.Format("{0} is not a parameter for procedure {1}.", args[i].Key, name));
                }
                scope[key].Value = Convert(args[i].Value, scope[key].Type);
                given.Add(key);
            }
            foreach (ProcedureParameter parameter in procedure.Parameters)
                if (parameter.Value == null && !given.Contains(parameter.VariableName.Value.ToLowerInvariant()))
                    throw new SqlError(201, string.Format("Procedure or function '{0}' expects parameter '{1}', which was not supplied.", name, parameter.VariableName.Value));
            try
            {
                foreach (TSqlStatement statement in procedure.StatementList.Statements)
                    Execute(statement, definition, scope, output);
            }
            catch (ReturnSignal) { }
        }

        #endregion

        #region Statements

        private class ReturnSignal : Exception { }

        private static TSqlScript Parse(string sql)
        {
            IList<ParseError> errors;
            TSqlFragment fragment = new TSql160Parser(true).Parse(new StringReader(sql), out errors);
            if (errors.Count > 0) throw new SqlError(102, string.Format("Incorrect syntax near line {0}: {1}", errors[0].Line, errors[0].Message));
            return (TSqlScript)fragment;
        }

        private void Execute(TSqlStatement statement, string sql, Dictionary<string, Variable> scope, IOutput output)
        {
            switch (statement)
            {
                // This stub accepts CREATE PROCEDURE anywhere in a batch. SQL Server requires it
                // to be the only statement in its batch.
                case CreateProcedureStatement create:
                    string name = create.ProcedureReference.Name.BaseIdentifier.Value;
                    if (Scalar("SELECT count(*) FROM sys_objects WHERE object_id = lower($n)", new Dictionary<string, object> { { "$n", name } }) is long n && n > 0)
                        throw new SqlError(2714, string.Format("There is already an object named '{0}' in the database.", name));
                    NonQuery("INSERT INTO __procedures (name, definition) VALUES ($n, $d)",
                        new Dictionary<string, object> { { "$n", name }, { "$d", sql.Substring(create.StartOffset, create.FragmentLength) } });
                    break;
                case DropProcedureStatement drop:
                    foreach (SchemaObjectName o in drop.Objects)
                        if (NonQuery("DELETE FROM __procedures WHERE name = $n", new Dictionary<string, object> { { "$n", o.BaseIdentifier.Value } }) == 0 && !drop.IsIfExists)
                            throw new SqlError(3701, string.Format("Cannot drop the procedure '{0}', because it does not exist or you do not have permission.", o.BaseIdentifier.Value));
                    break;
                case IfStatement ifStatement:
                    // The predicate is taken as the tokens between IF and the statement, because
                    // ScriptDom leaves the EXISTS keyword out of an ExistsPredicate.
                    string test = "SELECT CASE WHEN " + Translate(ifStatement.Predicate, scope, ifStatement.FirstTokenIndex + 1, ifStatement.ThenStatement.FirstTokenIndex - 1) + " THEN 1 ELSE 0 END";
                    TSqlStatement branch = (long)Scalar(test, Bind(scope)) == 1 ? ifStatement.ThenStatement : ifStatement.ElseStatement;
                    if (branch != null) Execute(branch, sql, scope, output);
                    break;
                case BeginEndBlockStatement block:
                    foreach (TSqlStatement s in block.StatementList.Statements) Execute(s, sql, scope, output);
                    break;
                case DeclareVariableStatement declare:
                    foreach (DeclareVariableElement element in declare.Declarations)
                    {
                        Variable v = new Variable { Type = TypeOf(element.DataType) };
                        if (element.Value != null) v.Value = Convert(Evaluate(element.Value, scope), v.Type);
                        scope[element.VariableName.Value.ToLowerInvariant()] = v;
                    }
                    break;
                case SetVariableStatement set:
                    Variable target = Lookup(scope, set.Variable.Name);
                    target.Value = Convert(Evaluate(set.Expression, scope), target.Type);
                    break;
                case SelectStatement select:
                    Select(select, scope, output);
                    break;
                case ExecuteStatement exec:
                    ExecutableProcedureReference procedure = exec.ExecuteSpecification.ExecutableEntity as ExecutableProcedureReference;
                    if (procedure == null) throw new SqlError(2812, "Only stored procedures can be executed.");
                    List<KeyValuePair<string, object>> args = new List<KeyValuePair<string, object>>();
                    foreach (ExecuteParameter p in procedure.Parameters)
                        args.Add(new KeyValuePair<string, object>(p.Variable?.Name, Evaluate(p.ParameterValue, scope)));
                    ExecuteProcedure(procedure.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value, args, output);
                    break;
                case AlterTableAlterColumnStatement:
                    // SQLite keeps no column widths, so narrowing or widening a column changes nothing.
                    break;
                // SET options such as NOCOUNT are ignored here. Every INSERT, UPDATE and DELETE
                // still reports its row count even after SET NOCOUNT ON, and a SELECT never
                // reports one, which differs from SQL Server in both cases.
                case PredicateSetStatement:
                    break;
                case ReturnStatement:
                    throw new ReturnSignal();
                case InsertStatement:
                case UpdateStatement:
                case DeleteStatement:
                    output.RowCount(NonQuery(Translate(statement, scope), Bind(scope)));
                    break;
                default:
                    NonQuery(Translate(statement, scope), Bind(scope));
                    break;
            }
        }

        private void Select(SelectStatement select, Dictionary<string, Variable> scope, IOutput output)
        {
            QuerySpecification spec = select.QueryExpression as QuerySpecification;
            while (spec == null && select.QueryExpression is BinaryQueryExpression b && b.FirstQueryExpression is QuerySpecification first) spec = first;
            Result result = Query(Translate(select, scope), Bind(scope), spec, scope);
            if (spec != null && spec.SelectElements.Count > 0 && spec.SelectElements.All(e => e is SelectSetVariable))
            {
                // SELECT @a = ... assigns the values of the last row, and returns no rows.
                if (result.Rows.Count == 0) return;
                object[] last = result.Rows[result.Rows.Count - 1];
                for (int i = 0; i < spec.SelectElements.Count; i++)
                {
                    Variable v = Lookup(scope, ((SelectSetVariable)spec.SelectElements[i]).Variable.Name);
                    v.Value = Convert(last[i], v.Type);
                }
                return;
            }
            output.ResultSet(result);
        }

        private static Variable Lookup(Dictionary<string, Variable> scope, string name)
        {
            Variable v;
            if (!scope.TryGetValue(name.ToLowerInvariant(), out v)) throw new SqlError(137, string.Format("Must declare the scalar variable \"{0}\".", name));
            return v;
        }

        private object Evaluate(ScalarExpression expression, Dictionary<string, Variable> scope)
        {
            return Scalar("SELECT " + Translate(expression, scope), Bind(scope));
        }

        #endregion

        #region SQLite

        private static Dictionary<string, object> Bind(Dictionary<string, Variable> scope)
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (KeyValuePair<string, Variable> v in scope) values[v.Key] = Store(v.Value.Value);
            return values;
        }

        /// <summary>The value as SQLite keeps it: dates as sortable text, bits as 0 or 1.</summary>
        private static object Store(object value)
        {
            if (value is DateTime d) return d.ToString(DateFormat, CultureInfo.InvariantCulture);
            if (value is bool b) return b ? 1L : 0L;
            return value ?? DBNull.Value;
        }

        private SqliteCommand Command(string sql, Dictionary<string, object> parameters)
        {
            SqliteCommand c = new SqliteCommand(sql, _db);
            if (parameters != null)
                foreach (KeyValuePair<string, object> p in parameters)
                    if (sql.IndexOf(p.Key, StringComparison.Ordinal) >= 0) c.Parameters.AddWithValue(p.Key, p.Value);
            return c;
        }

        /// <summary>
        /// Every SQLite failure becomes error number 50000 here, while SQL Server raises a distinct
        /// number for each kind of error.
        /// </summary>
        private int NonQuery(string sql, Dictionary<string, object> parameters)
        {
            try { using (SqliteCommand c = Command(sql, parameters)) return c.ExecuteNonQuery(); }
            catch (SqliteException e) { throw new SqlError(50000, e.Message); }
        }

        private object Scalar(string sql, Dictionary<string, object> parameters)
        {
            try { using (SqliteCommand c = Command(sql, parameters)) return c.ExecuteScalar(); }
            catch (SqliteException e) { throw new SqlError(50000, e.Message); }
        }

        /// <summary>
        /// Runs a query. A column's type is the CAST or CONVERT target or the variable's declared
        /// type when the select list gives one, else the column's declared type, else that of its
        /// values.
        /// </summary>
        private Result Query(string sql, Dictionary<string, object> parameters, QuerySpecification spec, Dictionary<string, Variable> scope)
        {
            Result result = new Result();
            try
            {
                using (SqliteCommand c = Command(sql, parameters))
                using (SqliteDataReader reader = c.ExecuteReader())
                {
                    List<ColType?> types = new List<ColType?>();
                    System.Data.DataTable schema = reader.GetSchemaTable();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        ColType? type = null;
                        if (spec != null) type = Hint(spec.SelectElements, i, reader.FieldCount, scope);
                        if (type == null)
                        {
                            string declared = schema.Rows[i]["DataTypeName"] as string;
                            if (!string.IsNullOrEmpty(declared) && schema.Rows[i]["BaseColumnName"] is string) type = TypeOf(declared);
                        }
                        types.Add(type);
                        result.Columns.Add(new Column { Name = reader.GetName(i) });
                    }
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        result.Rows.Add(row);
                    }
                    for (int i = 0; i < result.Columns.Count; i++)
                    {
                        ColType type = types[i] ?? TypeOfValues(result.Rows.Select(r => r[i]));
                        result.Columns[i].Type = type;
                        foreach (object[] row in result.Rows) row[i] = Convert(row[i], type);
                    }
                }
            }
            catch (SqliteException e) { throw new SqlError(50000, e.Message); }
            return result;
        }

        /// <summary>
        /// The select list's type for column i: elements before the first * line up from the
        /// start, those after the last * from the end.
        /// </summary>
        private static ColType? Hint(IList<SelectElement> elements, int i, int count, Dictionary<string, Variable> scope)
        {
            int firstStar = elements.TakeWhile(e => !(e is SelectStarExpression)).Count();
            int fromEnd = count - 1 - i;
            if (i < firstStar) return Hint(elements[i], scope);
            if (fromEnd < elements.Count - 1 - elements.ToList().FindLastIndex(e => e is SelectStarExpression)) return Hint(elements[elements.Count - 1 - fromEnd], scope);
            return null;
        }

        private static ColType? Hint(SelectElement element, Dictionary<string, Variable> scope)
        {
            ScalarExpression e = (element as SelectScalarExpression)?.Expression ?? (element as SelectSetVariable)?.Expression;
            while (e is ParenthesisExpression p) e = p.Expression;
            if (e is CastCall cast) return TypeOf(cast.DataType);
            if (e is ConvertCall convert) return TypeOf(convert.DataType);
            if (e is VariableReference v) return Lookup(scope, v.Name).Type;
            if (e is FunctionCall f && f.FunctionName.Value.Equals("GETDATE", StringComparison.OrdinalIgnoreCase)) return ColType.DateTime;
            return null;
        }

        private static ColType TypeOfValues(IEnumerable<object> values)
        {
            List<object> present = values.Where(v => !(v is DBNull)).ToList();
            if (present.Count == 0) return ColType.Int;
            if (present.All(v => v is long)) return present.All(v => (long)v >= int.MinValue && (long)v <= int.MaxValue) ? ColType.Int : ColType.BigInt;
            if (present.All(v => v is long || v is double)) return ColType.Float;
            return ColType.NVarChar;
        }

        private static ColType TypeOf(DataTypeReference type)
        {
            return TypeOf(type.Name.BaseIdentifier.Value);
        }

        private static ColType TypeOf(string name)
        {
            string n = name.ToUpperInvariant();
            if (n.StartsWith("BIGINT")) return ColType.BigInt;
            if (n.StartsWith("INT") || n.StartsWith("SMALLINT") || n.StartsWith("TINYINT")) return ColType.Int;
            if (n.StartsWith("BIT")) return ColType.Bit;
            // In this stub DECIMAL, NUMERIC and MONEY become floating point, so values lose the
            // exact decimal scale that SQL Server keeps for these types.
            if (n.StartsWith("FLOAT") || n.StartsWith("REAL") || n.StartsWith("DECIMAL") || n.StartsWith("NUMERIC") || n.StartsWith("MONEY")) return ColType.Float;
            if (n.StartsWith("DATE") || n.StartsWith("SMALLDATETIME")) return ColType.DateTime;
            return ColType.NVarChar;
        }

        /// <summary>Converts a value to the .NET type that a column of the given type carries.</summary>
        private static object Convert(object value, ColType type)
        {
            if (value == null || value is DBNull) return DBNull.Value;
            try
            {
                switch (type)
                {
                    case ColType.Int: return System.Convert.ToInt32(value is string s1 ? long.Parse(s1, CultureInfo.InvariantCulture) : value, CultureInfo.InvariantCulture);
                    case ColType.BigInt: return System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
                    case ColType.Bit: return value is string s2 ? (s2 == "1" || s2.Equals("true", StringComparison.OrdinalIgnoreCase)) : System.Convert.ToDouble(value, CultureInfo.InvariantCulture) != 0;
                    case ColType.Float: return System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
                    case ColType.DateTime: return value is DateTime ? value : DateTime.Parse(System.Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                    default:
                        if (value is DateTime d) return d.ToString(DateFormat, CultureInfo.InvariantCulture);
                        return System.Convert.ToString(value, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
            {
                throw new SqlError(245, string.Format("Conversion failed when converting the value '{0}' to data type {1}.", value, type.ToString().ToLowerInvariant()));
            }
        }

        #endregion

        #region Translation

        private static string Unquote(string name)
        {
            return name.Split('.').Last().Trim('[', ']');
        }

        /// <summary>
        /// The fragment's text for SQLite: [names] and N'text' in SQLite's spelling, dbo. dropped,
        /// sys.objects as a view, variables as parameters, and the calls SQLite lacks rewritten.
        /// </summary>
        private static string Translate(TSqlFragment fragment, Dictionary<string, Variable> scope)
        {
            return Translate(fragment, scope, fragment.FirstTokenIndex, fragment.LastTokenIndex);
        }

        private static string Translate(TSqlFragment fragment, Dictionary<string, Variable> scope, int first, int last)
        {
            Rewrites rewrites = new Rewrites(scope);
            fragment.Accept(rewrites);
            IList<TSqlParserToken> tokens = fragment.ScriptTokenStream;
            StringBuilder sb = new StringBuilder();
            string after;
            for (int i = first; i <= last; i++)
            {
                if (i > first && rewrites.After.TryGetValue(i - 1, out after)) sb.Append(' ').Append(after).Append(' ');
                KeyValuePair<int, string> rewrite;
                if (rewrites.At.TryGetValue(i, out rewrite)) { sb.Append(' ').Append(rewrite.Value).Append(' '); i = rewrite.Key; continue; }
                TSqlParserToken t = tokens[i];
                int next = i + 1;
                while (next <= last && tokens[next].TokenType == TSqlTokenType.WhiteSpace) next++;
                bool dotFollows = next <= last && tokens[next].TokenType == TSqlTokenType.Dot;
                string word = t.TokenType == TSqlTokenType.QuotedIdentifier ? t.Text.Substring(1, t.Text.Length - 2).Replace("]]", "]") : t.Text;
                if (dotFollows && word.Equals("dbo", StringComparison.OrdinalIgnoreCase)) { i = next; continue; }
                if (dotFollows && word.Equals("sys", StringComparison.OrdinalIgnoreCase)) { sb.Append("sys_"); i = next; continue; }
                switch (t.TokenType)
                {
                    case TSqlTokenType.QuotedIdentifier: sb.Append('"').Append(word.Replace("\"", "\"\"")).Append('"'); break;
                    case TSqlTokenType.UnicodeStringLiteral: sb.Append(t.Text.Substring(1)); break;
                    case TSqlTokenType.Variable: sb.Append(t.Text.ToLowerInvariant()); break;
                    default: sb.Append(t.Text); break;
                }
            }
            if (rewrites.After.TryGetValue(last, out after)) sb.Append(' ').Append(after);
            return sb.ToString();
        }

        private class Rewrites : TSqlFragmentVisitor
        {
            private readonly Dictionary<string, Variable> _scope;
            /// <summary>First token index → (last token index, replacement); the widest wins.</summary>
            public readonly Dictionary<int, KeyValuePair<int, string>> At = new Dictionary<int, KeyValuePair<int, string>>();
            /// <summary>Token index → text that follows that token.</summary>
            public readonly Dictionary<int, string> After = new Dictionary<int, string>();

            public Rewrites(Dictionary<string, Variable> scope) { _scope = scope; }

            private void Add(TSqlFragment f, string text)
            {
                KeyValuePair<int, string> old;
                if (!At.TryGetValue(f.FirstTokenIndex, out old) || old.Key < f.LastTokenIndex) At[f.FirstTokenIndex] = new KeyValuePair<int, string>(f.LastTokenIndex, text);
            }

            public override void Visit(SqlDataTypeReference node)
            {
                if (node.Parameters.Any(p => p is MaxLiteral)) Add(node, node.Name.BaseIdentifier.Value);
            }

            public override void Visit(ConvertCall node)
            {
                Add(node, Cast(node.Parameter, node.DataType));
            }

            public override void Visit(CastCall node)
            {
                if (TypeOf(node.DataType) == ColType.DateTime) Add(node, Cast(node.Parameter, node.DataType));
            }

            /// <summary>Dates stay text, as SQLite would read a date's leading year as a number.</summary>
            private string Cast(ScalarExpression value, DataTypeReference type)
            {
                return "CAST(" + Translate(value, _scope) + " AS " + (TypeOf(type) == ColType.DateTime ? "TEXT" : Translate(type, _scope)) + ")";
            }

            /// <summary>TOP n becomes a LIMIT after the query's ORDER BY.</summary>
            public override void Visit(QuerySpecification node)
            {
                if (node.TopRowFilter == null) return;
                Add(node.TopRowFilter, string.Empty);
                After[node.LastTokenIndex] = "LIMIT " + Translate(node.TopRowFilter.Expression, _scope);
            }

            public override void Visit(FunctionCall node)
            {
                switch (node.FunctionName.Value.ToUpperInvariant())
                {
                    case "OBJECT_ID":
                        if (node.Parameters.Count > 0) Add(node, "(SELECT object_id FROM sys_objects WHERE object_id = __objname(" + Translate(node.Parameters[0], _scope) + "))");
                        break;
                    case "GETDATE": Add(node, "strftime('%Y-%m-%d %H:%M:%f', 'now', 'localtime')"); break;
                    // This gives 32 lower-case hex digits without hyphens. SQL Server's NEWID
                    // returns a uniqueidentifier, shown as upper-case hex in 8-4-4-4-12 groups.
                    case "NEWID": Add(node, "lower(hex(randomblob(16)))"); break;
                    // SQLite's ifnull keeps the replacement's own type, whereas SQL Server's
                    // ISNULL converts the result to the type of its first argument.
                    case "ISNULL": Add(node, "ifnull(" + Arguments(node) + ")"); break;
                    case "LEN": Add(node, "length(rtrim(" + Arguments(node) + "))"); break;
                }
            }

            private string Arguments(FunctionCall node)
            {
                return string.Join(", ", node.Parameters.Select(p => Translate(p, _scope)));
            }

            public override void Visit(SelectSetVariable node)
            {
                Add(node, Translate(node.Expression, _scope));
            }
        }

        #endregion
    }
}

// Small working replacement for the SQL library of the provider's maker, which no registry serves.
// It parses SELECT cols FROM t [WHERE a = v [AND b IN (v1, v2)]...] [LIMIT n] and INSERT INTO t (c1, c2) VALUES (v1, v2).
using System.Text.RegularExpressions;

namespace CData.Sql
{
	public enum StatementType
	{
		SELECT,
		INSERT
	}

	public class SqlParser
	{
		private const string Value = @"'(?:[^']|'')*'|-?\d+(?:\.\d+)?|@\w+";
		private const string Values = @"(?<v>" + Value + @")(?:\s*,\s*(?<v>" + Value + @"))*";
		private static readonly Regex Select = new Regex(@"^\s*SELECT\s+(?:\*|[\w\[\]\s,]+?)\s+FROM\s+(?<table>[\w\.\[\]]+)(?:\s+WHERE\s+(?<where>.+?))?(?:\s+LIMIT\s+(?<limit>\d+))?\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static readonly Regex Insert = new Regex(@"^\s*INSERT\s+INTO\s+(?<table>[\w\.\[\]]+)\s*\((?<cols>[\w\[\]\s,]+)\)\s*VALUES\s*\(\s*" + Values + @"\s*\)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static readonly Regex Condition = new Regex(@"\G(?:^|\s+AND\s+)(?<col>[\w\[\]]+)\s*(?:=\s*(?<v>" + Value + @")|IN\s*\(\s*" + Values + @"\s*\))", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private readonly SqlStatement statement;
		private readonly StatementType type = StatementType.SELECT;

		public SqlParser(string sql)
		{
			Match match = Select.Match(sql);
			if (match.Success)
			{
				this.statement = new SqlStatement(new SqlTable(match.Groups["table"].Value), match.Groups["limit"].Success ? int.Parse(match.Groups["limit"].Value) : 0);
				string where = match.Groups["where"].Value;
				int end = 0;
				foreach (Match condition in Condition.Matches(where))
				{
					this.Add(condition.Groups["col"].Value, condition.Groups["v"].Captures.Select(capture => capture.Value));
					end = condition.Index + condition.Length;
				}
				if (end != where.Length)
				{
					throw new ArgumentException("Cannot read the WHERE clause: " + where);
				}
				return;
			}
			match = Insert.Match(sql);
			string[] columns = match.Groups["cols"].Value.Split(',');
			if (!match.Success || columns.Length != match.Groups["v"].Captures.Count)
			{
				throw new ArgumentException("Only SELECT ... FROM ... [WHERE ...] [LIMIT n] and INSERT INTO ... (...) VALUES (...) are supported: " + sql);
			}
			this.type = StatementType.INSERT;
			this.statement = new SqlStatement(new SqlTable(match.Groups["table"].Value), 0);
			for (int index = 0; index < columns.Length; index++)
			{
				this.Add(columns[index], new[] { match.Groups["v"].Captures[index].Value });
			}
		}

		private void Add(string column, IEnumerable<string> values)
		{
			this.statement.GetColumnValues().Add(new KeyValuePair<string, List<string>>(column.Trim().Trim('[', ']'), values.Select(value => value.StartsWith("'") ? value.Substring(1, value.Length - 2).Replace("''", "'") : value).ToList()));
		}

		public SqlStatement GetStatement() => this.statement;

		public SqlStatement GetSelect() => this.statement;

		public StatementType GetStatementType() => this.type;
	}

	public class SqlStatement
	{
		private readonly SqlTable table;
		private readonly int limit;
		private readonly List<KeyValuePair<string, List<string>>> columnValues = new List<KeyValuePair<string, List<string>>>();

		public SqlStatement(SqlTable table, int limit)
		{
			this.table = table;
			this.limit = limit;
		}

		public SqlTable GetTable() => this.table;

		public string GetTableName() => this.table.GetName();

		public int GetLimit() => this.limit;

		// The column/value pairs of WHERE and INSERT; a parameter stays as @name.
		public List<KeyValuePair<string, List<string>>> GetColumnValues() => this.columnValues;
	}

	public class SqlTable
	{
		private readonly string[] parts;

		public SqlTable(string name)
		{
			this.parts = name.Split('.').Select(part => part.Trim('[', ']')).ToArray();
		}

		public string GetCatalog() => this.parts.Length > 2 ? this.parts[^3] : null;

		public string GetSchema() => this.parts.Length > 1 ? this.parts[^2] : null;

		public string GetName() => this.parts[^1];
	}

	public class QueryParameterCollection : Dictionary<string, string>
	{
		public QueryParameterCollection() : base(StringComparer.OrdinalIgnoreCase)
		{
		}
	}

	public class ColumnInfo
	{
		public ColumnInfo(string tableName, string columnName, int dataType, bool readOnly)
		{
			this.TableName = tableName;
			this.ColumnName = columnName;
			this.DataType = dataType;
			this.ReadOnly = readOnly;
		}

		public string TableName { get; }

		public string ColumnName { get; }

		public int DataType { get; }

		public bool ReadOnly { get; }

		public Dictionary<string, string> Attributes { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	}
}

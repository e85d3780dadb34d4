/*
 * Describes a table's columns from a Tables.csv file. ColumnReader loads the lines for one table,
 * and ColumnSet gives indexed access to each column's name, type, read-only flag and attributes.
 * The CSV is read from the connection's Location property, or from the assembly's folder when that
 * property is absent.
 */
using System.Data;

namespace SocialInsights
{
	internal class ColumnSet
	{
		private readonly CData.Sql.ColumnInfo[] columns;

		public ColumnSet(CData.Sql.ColumnInfo[] columns)
		{
			this.columns = columns;
		}

		public int Count() => this.columns.Length;

		public string Name(int index) => this.columns[index].ColumnName;

		/// <summary>
		/// The CSV stores the type as an integer, which is cast straight to DbType.
		/// </summary>
		public DbType DataType(int index) => (DbType)this.columns[index].DataType;

		public bool IsReadOnly(int index) => this.columns[index].ReadOnly;

		public string Attribute(int index, string attribute) => this.columns[index].Attributes.GetValueOrDefault(attribute);

		public string TableName(int index) => this.columns[index].TableName;
	}

	internal static class ColumnReader
	{
		public static CData.Sql.ColumnInfo[] Read(GraphConnection connection, string catalog, string schema, string table)
		{
			string folder = connection.GetConnectionProperty("Location") ?? Path.GetDirectoryName(typeof(ColumnReader).Assembly.Location);
			List<CData.Sql.ColumnInfo> columns = new List<CData.Sql.ColumnInfo>();
			// The first line is skipped as a header. Lines are split on plain commas with no
			// quoting, so no field may contain a comma. Fields 0 to 4 are the table, column, type,
			// read-only flag and internal column name.
			foreach (string line in File.ReadLines(Path.Combine(folder, "Tables.csv")).Skip(1))
			{
				string[] fields = line.Split(',');
				if (ValueHelper.SameText(fields[0], table))
				{
					CData.Sql.ColumnInfo column = new CData.Sql.ColumnInfo(fields[0], fields[1], ValueHelper.ToInt(fields[2]), ValueHelper.ToBool(fields[3], false));
					column.Attributes["other:internalcolumnname"] = fields[4];
					columns.Add(column);
				}
			}
			// A table with no matching lines is reported as an error, instead of getting an empty
			// column set.
			if (columns.Count == 0)
			{
				throw new ApiException("UnknownTable", "Unknown table: " + table);
			}
			return columns.ToArray();
		}
	}

	internal class ApiException : Exception
	{
		public ApiException(string code, string message) : base(code + ": " + message)
		{
		}
	}
}

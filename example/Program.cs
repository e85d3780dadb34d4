/*
 * Pages through a query by running a new InsightsReader on a new RequestContext for each page.
 * Each pass seeds the context's rows@next input from the last row of the page before. When no page
 * is left, it prints every gathered row as name=value pairs, using the columns from the last pass.
 * Any exception ends the program with its message on standard error and exit code 1.
 */
namespace SocialInsights
{
	// Does the host's part: parses the SQL, builds the context, runs InsightsReader and follows rows@next.
	internal static class Program
	{
		private static int Main(string[] args)
		{
			try
			{
				RowList rows = Run(args, out ColumnSet columns);
				foreach (ResultRow row in rows)
				{
					Console.WriteLine(string.Join(" ", Enumerable.Range(0, columns.Count()).Select(index => columns.Name(index) + "=" + row.Get(columns.Name(index)))));
				}
				return 0;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e.Message);
				return 1;
			}
		}

		// args: the connection string, the SQL, then @name=value parameters.
		internal static RowList Run(string[] args, out ColumnSet columns)
		{
			GraphConnection connection = new GraphConnection(args[0]);
			CData.Sql.SqlParser query = new CData.Sql.SqlParser(args[1]);
			CData.Sql.QueryParameterCollection parameters = new CData.Sql.QueryParameterCollection();
			foreach (string parameter in args.Skip(2))
			{
				// Each parameter is split at its first '=', so a value may itself contain '=':
				// "@id=1=2" gives the name "@id" and the value "1=2". The name keeps its @, which
				// matches the @name lookup in RequestContext, and an argument with no '=' throws.
				parameters[parameter.Substring(0, parameter.IndexOf('='))] = parameter.Substring(parameter.IndexOf('=') + 1);
			}
			RowList rows = new RowList();
			string next = null;
			do
			{
				RequestContext context = new RequestContext(connection, query, parameters);
				// On the first pass next is null, and ParameterMap.Set removes the key instead of
				// storing null.
				context.Inputs().Set("rows@next", next);
				InsightsReader reader = new InsightsReader();
				reader.Read(context);
				columns = reader.Columns;
				rows.AddRange(context.Rows);
				// Paging stops once a page returns no rows, or its last row has no rows@next
				// value.
				next = context.Rows.Count > 0 ? ((ResultRow)context.Rows[^1]).Get("rows@next") : null;
			}
			while (next != null);
			return rows;
		}
	}
}

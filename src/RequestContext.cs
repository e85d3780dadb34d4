/*
 * Carries one statement's state between the host and the reader: the connection, the parsed query
 * and parameters, the WHERE or INSERT values as named inputs, and the output rows. A request runs
 * in one of three ways: Execute streams its rows into an IExecutionContext, Run discards them, and
 * Fetch returns them as parameter maps. Output rows are built field by field with SetOutput and
 * committed with FinishRow.
 */
namespace SocialInsights
{
	internal interface IExecutionContext
	{
		void Add(ResultRow row);
	}

	internal class RequestContext
	{
		private readonly GraphConnection connection;
		private readonly CData.Sql.SqlParser query;
		private readonly CData.Sql.QueryParameterCollection parameters;
		private readonly ParameterMap inputs = new ParameterMap();
		private ResultRow current;

		public RowList Rows { get; } = new RowList();

		public RequestContext(GraphConnection connection, CData.Sql.SqlParser query, CData.Sql.QueryParameterCollection parameters)
		{
			this.connection = connection;
			this.query = query;
			this.parameters = parameters;
			foreach (KeyValuePair<string, List<string>> pair in query.GetStatement().GetColumnValues())
			{
				// An IN list is joined with commas, and each @name is replaced by its parameter
				// value. For example, target IN ('a', @b) with @b=c gives the input a,c.
				this.inputs.Set(pair.Key, string.Join(",", pair.Value.Select(value => value.StartsWith("@") ? parameters[value] : value)));
			}
		}

		/// <summary>
		/// Any name other than connection or query yields the parameter collection.
		/// </summary>
		public object Get(string name) => name == "connection" ? this.connection : name == "query" ? this.query : this.parameters;

		public ParameterMap Inputs() => this.inputs;

		public string Input(string name) => this.inputs.Get(name);

		public ParameterMap NewParameters() => new ParameterMap();

		public void Execute(IRequest endpoint, ParameterMap parameters, IExecutionContext context, ParameterMap copy)
		{
			// Parameters are copied into copy, overwriting entries of the same name, and the
			// endpoint runs with copy, not with parameters.
			ValueHelper.Copy(parameters, copy, false);
			foreach (ResultRow row in endpoint.Execute(this.connection, copy))
			{
				context.Add(row);
			}
		}

		public void Run(IRequest endpoint, ParameterMap parameters) => endpoint.Execute(this.connection, parameters);

		public ParameterMap[] Fetch(IRequest endpoint, ParameterMap parameters)
		{
			List<ParameterMap> maps = new List<ParameterMap>();
			foreach (ResultRow row in endpoint.Execute(this.connection, parameters))
			{
				ParameterMap map = new ParameterMap();
				foreach (string name in row.Keys)
				{
					// Only the first value of each column reaches the map, since row.Get reads
					// position 1.
					map.Set(name, row.Get(name));
				}
				maps.Add(map);
			}
			return maps.ToArray();
		}

		/// <summary>
		/// The row is created on demand, so a SetOutput after FinishRow starts a new row.
		/// </summary>
		public ResultRow CurrentRow() => this.current ??= new ResultRow();

		public void SetOutput(string name, string value) => this.CurrentRow().Set(name, value);

		public void FinishRow()
		{
			// A row is added even if nothing was set on it, since CurrentRow creates one.
			this.Rows.Add(this.CurrentRow());
			this.current = null;
		}
	}

	internal static class RequestHelpers
	{
		public static void SetRelationType(RequestContext context, ParameterMap parameters)
		{
			string table = ((CData.Sql.SqlParser)context.Get("query")).GetStatement().GetTableName();
			// Tables whose name starts with adinsights, in any case, use the insights edge, and
			// all others use the feed edge.
			parameters.Set("RelationType", table.ToLower().StartsWith("adinsights") ? "insights" : "feed");
		}

		public static string SearchTerms(RequestContext context, GraphConnection connection) => context.Input("SearchTerms") ?? connection.GetConnectionProperty("SearchTerms");

		/// <summary>
		/// The Target input wins over the connection property, and me is the last fallback.
		/// </summary>
		public static string Target(RequestContext context, GraphConnection connection) => context.Input("Target") ?? connection.GetConnectionProperty("Target") ?? "me";

		public static void SetTarget(RequestContext context, GraphConnection connection, ParameterMap parameters)
		{
			if (ValueHelper.IsEmpty(parameters.Get("Target")))
			{
				parameters.Set("Target", Target(context, connection));
			}
		}
	}
}

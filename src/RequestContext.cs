namespace SocialInsights
{
	internal interface IExecutionContext
	{
		void Add(ResultRow row);
	}

	internal interface IRequestBuilder
	{
		void x(IRequest endpoint, ParameterMap parameters, IExecutionContext context, ParameterMap copy);
	}

	internal interface IPageWriter
	{
		ResultRow i();
	}

	internal class RequestContext : IRequestBuilder, IPageWriter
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
				this.inputs.SL(pair.Key, string.Join(",", pair.Value.Select(value => value.StartsWith("@") ? parameters[value] : value)));
			}
		}

		public object QS(string name) => name == "connection" ? this.connection : name == "query" ? this.query : this.parameters;

		public ParameterMap Py() => this.inputs;

		public string PZ(string name) => this.inputs.Qt(name);

		public ParameterMap QC() => new ParameterMap();

		public void x(IRequest endpoint, ParameterMap parameters, IExecutionContext context, ParameterMap copy)
		{
			ValueHelper.mN(parameters, copy, false);
			foreach (ResultRow row in endpoint.Execute(this.connection, copy))
			{
				context.Add(row);
			}
		}

		public void Vr(IRequest endpoint, ParameterMap parameters) => endpoint.Execute(this.connection, parameters);

		public ParameterMap[] Vb(IRequest endpoint, ParameterMap parameters)
		{
			List<ParameterMap> maps = new List<ParameterMap>();
			foreach (ResultRow row in endpoint.Execute(this.connection, parameters))
			{
				ParameterMap map = new ParameterMap();
				foreach (string name in row.Keys)
				{
					map.SL(name, row.T(name));
				}
				maps.Add(map);
			}
			return maps.ToArray();
		}

		public RequestContext Px() => this;

		public ResultRow i() => this.current ??= new ResultRow();

		public void VQ(string name, string value) => this.i().VZ(name, value);

		public void Qj()
		{
			this.Rows.Add(this.i());
			this.current = null;
		}
	}

	internal static class RequestHelpers
	{
		public static void q(RequestContext context, ParameterMap parameters)
		{
			string table = ((CData.Sql.SqlParser)context.QS("query")).GetStatement().GetTableName();
			parameters.SL("RelationType", table.ToLower().StartsWith("adinsights") ? "insights" : "feed");
		}

		public static string m(RequestContext context, GraphConnection connection) => context.PZ("SearchTerms") ?? connection.GetConnectionProperty("SearchTerms");

		public static string J(RequestContext context, GraphConnection connection) => context.PZ("Target") ?? connection.GetConnectionProperty("Target") ?? "me";

		public static void W(RequestContext context, GraphConnection connection, ParameterMap parameters)
		{
			if (ValueHelper.ty(parameters.Qt("Target")))
			{
				parameters.SL("Target", J(context, connection));
			}
		}
	}
}

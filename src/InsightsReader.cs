namespace SocialInsights
{
	internal class InsightsReader : InsightsReaderBase, IExecutionContext
	{
		public void Add(ResultRow row) => this.Results.Add(row);

		public void Read(RequestContext context)
		{
			this.Initialize(context);
			this.LoadColumns();
			this.ReadRowLimit();
			this.Endpoint = new InsightsRequest();
			this.ExtraFields = new ParameterMap();
			CopyDefaultParameters(this.RequestParams, this.Request, this.ExtraFields);
			if (CData.Sql.StatementType.INSERT.Equals(this.Query.GetStatementType()))
			{
				if (this.PrepareMediaFields())
				{
					this.RequestParams.SL("method", "POST");
					this.ExecuteRequest(this.Endpoint, this.RequestParams, this);
					this.ProcessDefault();
				}
				return;
			}
			KeyedMap<string, string> filterValues = new KeyedMap<string, string>();
			foreach (string name in context.Py().QL())
			{
				filterValues.v(name.ToLower() + "[=]", context.PZ(name));
				this.Options.s(name).AddRange(ValueHelper.vK(context.PZ(name), ","));
			}
			string nextUrl = null;
			string targetList = this.TargetName;
			string next = context.PZ("rows@next");
			foreach (string part in ValueHelper.vK(ValueHelper.ty(next) ? "" : ValueHelper.vK(next, "|")[0], ";"))
			{
				if (part.StartsWith("TargetList="))
				{
					targetList = part.Substring("TargetList=".Length);
				}
				else if (part.Length > 0)
				{
					nextUrl = part.StartsWith("NextPage=") ? part.Substring("NextPage=".Length) : part;
				}
			}
			StringList targets = new StringList();
			targets.AddRange(ValueHelper.vK(targetList, ","));
			this.FetchTargets(targets, this, true, "target", filterValues, nextUrl);
		}
	}
}

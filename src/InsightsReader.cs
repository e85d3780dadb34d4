/*
 * Runs one statement against the API with the base reader's helpers. An INSERT posts the request
 * only when PrepareMediaFields allows it. A SELECT turns every context input into an equality
 * filter and option values, then fetches the target list, starting where the paging token points.
 */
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
					this.RequestParams.Set("method", "POST");
					this.ExecuteRequest(this.Endpoint, this.RequestParams, this);
					this.ProcessDefault();
				}
				return;
			}
			KeyedMap<string, string> filterValues = new KeyedMap<string, string>();
			foreach (string name in context.Inputs().Names())
			{
				// Filter keys take the form name[=], lower-cased, so Target = 'me' gives
				// target[=]. Option values are split on commas, so an IN list becomes separate
				// entries.
				filterValues.Put(name.ToLower() + "[=]", context.Input(name));
				this.Options.Values(name).AddRange(ValueHelper.Split(context.Input(name), ","));
			}
			string nextUrl = null;
			string targetList = this.TargetName;
			string next = context.Input("rows@next");
			// Only the part before the first | is read. It holds ;-separated entries: TargetList=
			// replaces the targets, and any other entry, with or without NextPage=, is the next
			// URL. With no token, the split yields one empty part, so the defaults stay.
			foreach (string part in ValueHelper.Split(ValueHelper.IsEmpty(next) ? "" : ValueHelper.Split(next, "|")[0], ";"))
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
			targets.AddRange(ValueHelper.Split(targetList, ","));
			this.FetchTargets(targets, this, true, "target", filterValues, nextUrl);
		}
	}
}

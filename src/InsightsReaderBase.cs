using System;
using System.Data;

namespace SocialInsights
{
    internal abstract class InsightsReaderBase
	{
        protected internal CData.Sql.SqlParser Query = null; 
        protected internal CData.Sql.QueryParameterCollection Parameters = null;
        protected internal QueryOptions Options = null;
        protected internal ColumnSet Columns = null;
        protected internal RowList Results = new RowList();
        protected internal RequestContext Request = null;
        protected internal ParameterMap RequestParams = null;
        protected internal GraphConnection Connection = null;
        protected internal KeyedMap<string, string> Filters = new KeyedMap<string, string>();
        protected internal ParameterMap ExtraFields = null;
        protected internal IRequest Endpoint = null;
        protected internal string TargetName = "";
        protected internal string SearchTerms = "";
        protected internal int RowLimit = 0;
        private double ThrottleMaxPercent = 95;
        private int MaxRequestRetries = 5; //Max retry count
        private int RetryWaitTime = 0;
        private int ThrottleSeconds = 10; //wait this many seconds between updates
        protected internal void Initialize(RequestContext context)
        {
            this.Initialize(context, true);
        }

        protected internal void Initialize(RequestContext context, bool flag)
        {
            Request = context;
            Options = new QueryOptions();
            Connection = (GraphConnection)context.QS("connection");
            Query = (CData.Sql.SqlParser)context.QS("query");
            Parameters = (CData.Sql.QueryParameterCollection)context.QS("parameters");
            RequestParams = context.QC();
            ThrottleSeconds = Connection.p("ThrottleSeconds", ThrottleSeconds);
            ThrottleMaxPercent = ValueHelper.c(Connection.GetConnectionProperty("ThrottleMaxPercent"), ThrottleMaxPercent);
            ValueHelper.U(this.RequestParams, FieldNames.j, FieldNames.v, FieldNames.F, FieldNames.P, "EQUALS", null, null, "json");
            RequestHelpers.q(context, RequestParams);
            ValueHelper.mN(context.Py(), RequestParams, false);
            this.SearchTerms = RequestHelpers.m(context, this.Connection);
            this.TargetName = RequestHelpers.J(context, this.Connection);
            this.Options.W(ValueHelper.n(RequestParams.Qt("SupportEnhancedSQL"), true));
            this.MaxRequestRetries = Connection.p("MaximumRequestRetries", this.MaxRequestRetries);
            this.RetryWaitTime = this.Connection.p("RetryWaitTime", this.RetryWaitTime);
        }
		
		internal sealed class ThrottleEntry
		{
			public Timestamp LastUpdate = null;
			public double Percent = 0;
		}
		
		private static KeyedMap<string, ThrottleEntry> Throttles = new KeyedMap<string, ThrottleEntry>();
		
		public static string EnsureTrailingSlash(string url)
		{
			bool flag = ValueHelper.ty(url);

					if (!flag)
					{
						int slashCount = 0;

						char[] chars = url.ToCharArray();

						for (int index = 0; index < chars.Length; index++)
						{
							flag = !(chars[index] == '/');

							if (!flag)
							{
								slashCount++;
							}
						}

						flag = slashCount <= 2 || url.EndsWith("/");

						if (!flag)
						{
							url += "/";
						}
					}

					return url;
		}

		protected internal void ExecuteThrottled(IRequest endpoint, ParameterMap parameters, IExecutionContext context)
		{
					RequestHelpers.W(this.Request, Connection, parameters);

					ThrottleEntry entry = null;

					ResultRow row;

					string percent;

					bool flag = !Throttles.Contains(Connection.d());

					if (!flag)
					{
						entry = Throttles.R(Connection.d());

						flag = !(entry.Percent >= ThrottleMaxPercent);

						if (!flag)
						{
                            while( Timestamp.E().Ex() - entry.LastUpdate.Ex() < ThrottleSeconds )
                            {
                                System.Threading.Thread.Sleep(1000);
                            }
						}
					}
					else
					{
						entry = new ThrottleEntry();

						entry.LastUpdate = Timestamp.E();

						Throttles.v(Connection.d(), entry);
					}

					ExecuteRequest(endpoint, parameters, context);

					flag = Results.Y() <= 0;

					if (!flag)
					{
						row = (ResultRow)Results.c(0);

						percent = row.T("throttlepercent");

						flag = ValueHelper.ty(percent);

						if (!flag)
						{
							entry.Percent = ValueHelper.c(percent, 0.0D) * 100;

							entry.LastUpdate = Timestamp.E();
						}
					}
		}
		
		protected internal void ExecuteRequest(IRequest endpoint, ParameterMap parameters, IExecutionContext context)
		{
					bool flag = !(this.Results == null);

					if (!flag)
					{
						this.Results = new RowList();
					}
					else
					{
						this.Results.Clear();
					}

					RequestHelpers.W(this.Request, Connection, parameters);

					flag = this.Request == null;

					if (!flag)
					{
						((IRequestBuilder)this.Request).x(endpoint, parameters, context, this.Request.QC());
					}
		}

		protected internal void ReadRowLimit()
		{
					bool flag = !this.Options.E();

					if (!flag)
					{
						flag = Query.GetSelect().GetLimit() <= 0;

						if (!flag)
						{
							RowLimit = Query.GetSelect().GetLimit();
						}
					}
		}
		public void LoadColumns()
		{
					CData.Sql.SqlStatement statement = Query.GetStatement();

					CData.Sql.SqlTable table = statement.GetTable();

					CData.Sql.ColumnInfo[] columnInfos = ColumnReader.I(Connection, table.GetCatalog(), table.GetSchema(), table.GetName());

					this.Columns = new ColumnSet(columnInfos);
		}
		

		protected internal bool PrepareMediaFields()
		{
					bool attached = false;

					for (int index = 0; index < this.Columns.f(); index++)
					{
					bool isReadOnly = this.Columns.tN(index);

					bool flag = isReadOnly || this.Columns.W(index).ToLower().Equals("target") || this.Columns.W(index).ToLower().Equals("accountid") || this.Columns.W(index).ToLower().Equals("id");

					if (!flag)
					{
                        string name = this.Columns.W(index);

                        string fieldName = this.Columns.jh(index, "other:internalcolumnname");

						string fieldValue = this.RequestParams.Qt(name);

						flag = this.RequestParams.Qt(name) == null;

						if (!flag)
						{
							this.RequestParams.SL("FieldType#", TypeMapper.p(this.Columns.c(index)));

							flag = !ValueHelper.vd(Columns.u(0), "Posts");

							if (!flag)
							{
								flag = !ValueHelper.vd(name, "Link") || !CData.Sql.StatementType.INSERT.Equals(Query.GetStatementType()) || !ValueHelper.n(Connection.GetConnectionProperty("UploadLinkedMedia"), false) ? true : attached;   
								if (!flag)
								{
									string mediaId = this.UploadMedia(this.RequestParams.Qt(name));

									flag = ValueHelper.ty(mediaId);

									if (!flag)
									{
										flag = !ValueHelper.vd(mediaId, "video");

										if (!flag)
										{
											return false;
										}

										flag = ValueHelper.vd("notlocalmedia", mediaId);
	
										if (!flag)
										{
											fieldName = "attached_media";

											fieldValue = string.Concat("[{\"media_fbid\":\"", mediaId, "\"}]");

											attached = true;

											flag = !ValueHelper.ty(this.RequestParams.Qt("Target"));

											if (!flag)
											{
												this.RequestParams.SL("Target", "me");
											}
                                        }
                                    }
                                }
                                else
                                {
                                    flag = !ValueHelper.vd(name, "ObjectId") ? true : attached;

                                    if (!flag)
                                    {
                                        fieldName = "attached_media";

                                        fieldValue = string.Concat("[{\"media_fbid\":\"", fieldValue, "\"}]");

                                        attached = true;
                                    }
							    }
						    }
						    this.RequestParams.SL("FieldName#", fieldName);

						    this.RequestParams.SL("Fieldvalue#", fieldValue);
					    }
				    }
					}

					return true;
		}

		private string UploadMedia(string source)
		{
					string mediaType = MediaRequest.l(source);

					string result;
				
			bool flag = !ValueHelper.vd("notlocalmedia", mediaType);

					if (!flag)
					{
						result = "notlocalmedia";
					}
					else
					{
							ParameterMap mediaParams = Request.QC();

							ValueHelper.mN(this.RequestParams, mediaParams, false);

							mediaParams.SL("Source", source);

							mediaParams.SL("MediaType", mediaType);

							flag = !ValueHelper.vd(mediaType, "videos");

							if (!flag)
							{
								mediaParams.SL("Title", this.Request.PZ("message"));

								mediaParams.SL("Description", this.Request.PZ("description"));

								mediaParams.SL("Caption", this.Request.PZ("caption"));

								mediaParams.SL("Target", this.Request.PZ("target"));

								this.Request.Vr(new MediaRequest(), mediaParams);

								result = "video";
							}
							else
							{
								mediaParams.SL("published", "" + false);

								ParameterMap[] uploaded = this.Request.Vb(new MediaRequest(), mediaParams);

								string id = "";

								flag = uploaded.Length <= 0;

								if (!flag)
								{
									id = uploaded[0].Qt("Id");
								}

								result = id;
							}
					}

					return result;
		}
		
		protected internal virtual void ProcessDefault()
		{
			this.ProcessPage(null, null);
		}
		
		protected internal virtual void ProcessPage(KeyedMap<string, string> filterValues, QueryOptions options)
		{
					int pageCount = 0;

					bool flag = ValueHelper.ty(this.Request.PZ("rows@next")) || !(this.Request.PZ("rows@next").IndexOf("|") > 0);

					if (!flag)
					{
						pageCount = Int32.Parse(ValueHelper.vK(this.Request.PZ("rows@next"), "|")[1]);
					}

					Timestamp parser = new Timestamp();

					string fromText = this.Request.PZ("fromdatetime") == null ? RequestParams.Qt("fromdatetime") : this.Request.PZ("fromdatetime");

					string toText = this.Request.PZ("todatetime") == null ? RequestParams.Qt("todatetime") : this.Request.PZ("todatetime");

					Timestamp fromDate = null;

					Timestamp toDate = null;

					flag = ValueHelper.ty(TargetName);

					if (!flag)
					{
						Filters.v("target", TargetName);
					}

					flag = ValueHelper.ty(SearchTerms);

					if (!flag)
					{
						Filters.v("searchterms", SearchTerms);
					}

					flag = ValueHelper.ty(fromText);

					if (!flag)
					{
						fromDate = parser.U(fromText, false, true);
					}

					flag = ValueHelper.ty(toText);

					if (!flag)
					{
						toDate = parser.U(toText, false, true);
					}

					string[] extraNames =
					{
						""
					};

					flag = ExtraFields == null;

					if (!flag)
					{
						extraNames = ExtraFields.QL();
					}

					for (int rowIndex = 0; rowIndex < Results.Y(); rowIndex++)
					{
					ResultRow row = (ResultRow)Results.c(rowIndex);

					string rowTime = row.T("created_time");

					flag = !ValueHelper.ty(rowTime);

					if (!flag)
					{
						rowTime = row.T("updated_time");
					}

					flag = ValueHelper.ty(rowTime);

					if (!flag)
					{
						flag = fromDate == null || rowTime == null;

						if (!flag)
						{
							Timestamp rowDate = parser.R(rowTime);

							flag = fromDate.W(rowDate) <= 0;

							if (!flag)
							{
								continue;
							}
						}

						flag = toDate == null || rowTime == null;

						if (!flag)
						{
							Timestamp rowDate = parser.R(rowTime);
							
							flag = toDate.W(rowDate) >= 0;

							if (!flag)
							{
								continue;
							}
						}
					}

					int actionCount = row.E("actions_action_type");

					for (int actionIndex = 0; actionIndex < actionCount; actionIndex++)
					{
						string actionType = row.SL("actions_action_type", actionIndex + 1);

						string actionValue = row.SL("actions_value", actionIndex + 1);

						row.VZ(ValueHelper.th(actionType), actionValue);
					}

					for (int columnIndex = 0; columnIndex < this.Columns.f(); columnIndex++)
					{
                    string internalName = this.Columns.jh(columnIndex, "other:internalcolumnname");
					flag = ValueHelper.ty(internalName);

					if (!flag)
					{
						flag = internalName.IndexOf("col.") <= -1;

						if (!flag)
						{
							string suffix = "";

							string prefix = internalName.IndexOf("col.") == 0 ? "" : StringSlicer.l(internalName, 0, internalName.IndexOf("col."));

							string key = StringSlicer.f(internalName, (internalName.IndexOf("col.") + 4));

							flag = key.IndexOf('_') <= -1;

							if (!flag)
							{
								suffix = StringSlicer.f(key, key.IndexOf('_'));

								key = StringSlicer.l(key, 0, key.IndexOf('_'));
							}

							flag = options == null || !(options.s(key).A() > 0);

							if (!flag)
							{
								StringList values = options.s(key);
                                StringEnumerator enumerator = values.c();
								try 
                                {

									while (enumerator.MoveNext())
									{
										string value = enumerator.get_Current();

										string candidate = string.Concat(prefix, ToSnakeCase(value), suffix);

										flag = ValueHelper.ty(row.T(candidate));

										if (!flag)
										{
											internalName = candidate;

											row.VZ(key, value);

											break;
										}
									}
								}
								finally
								{
									flag = enumerator == null;

									if (!flag)
									{
										enumerator.Dispose();
									}
								}
							}
							else 
							{

								flag = filterValues == null;

								if (!flag)
								{
									internalName = string.Concat(prefix, ToSnakeCase(GetParameterOrDefault(key, filterValues, RequestParams)), suffix);
								}
							}
						}

						string cellValue = row.T(internalName);

						flag = this.Columns.c(columnIndex) != 6 && this.Columns.c(columnIndex) != 5 || ValueHelper.ty(cellValue) || !ValueHelper.tg(cellValue);

						if (!flag)
						{
							Timestamp time = Timestamp.p(ValueHelper.p(cellValue, 0), true);

							cellValue = string.Concat(time.n(), " ", time.v());
						}
						else
						{
							flag = !(this.Columns.c(columnIndex) == 17) || ValueHelper.ty(cellValue) || !ValueHelper.tg(cellValue);

							if (!flag)
							{
								Timestamp time = Timestamp.p(ValueHelper.p(cellValue, 0), true);

								cellValue = time.A("");
							}
						}

						row.VZ(this.Columns.W(columnIndex), cellValue);
					}
					}

					flag = ExtraFields == null;

					if (!flag)
					{
						for (int extraIndex = 0; extraIndex < extraNames.Length; extraIndex++)
						{
							this.Request.VQ(extraNames[extraIndex], ExtraFields.Qt(extraNames[extraIndex]));
						}
					}

					ResultRow output = ((IPageWriter)Request.Px()).i();

					output.c(row.R());

					pageCount++;

					flag = ValueHelper.ty(output.SL("Nextpage", 1));

					if (!flag)
					{
						bool keepNext = true;

						flag = RowLimit <= 0 || RowLimit - pageCount > 0;

						if (!flag)
						{
							keepNext = false;
						}

						flag = !keepNext;

						if (!flag)
						{
							this.Request.VQ("rows@next", "" + output.SL("Nextpage", 1) + "|" + pageCount);
						}
					}

					KeyEnumerator keys = Filters.Y();

					while (keys.Qh())
					{
						string filterKey = (String)keys.Qe();

						this.Request.VQ(filterKey, Filters.R(filterKey));
					}

					this.Request.Qj();

					flag = pageCount < RowLimit || !(RowLimit > 0);

					if (!flag)
					{
						break;
					}
					}
		}

		public static void CopyDefaultParameters(ParameterMap target, RequestContext context, ParameterMap copy)
		{
					for (int index = 0; index < DefaultParameterNames.Length; index++)
					{
					string name = DefaultParameterNames[index];

					bool flag = ValueHelper.ty(context.PZ(name));

					if (!flag)
					{
						target.SL(name, context.PZ(name));

						copy.SL(name, context.PZ(name));
					}
					}
		}

		protected internal void FetchTargets(StringList targets, IExecutionContext context, bool paging, string filterKey, KeyedMap<string, string> filterValues, string nextUrl)
		{
					bool isAdInsights = Query.GetSelect().GetTableName().ToLower().StartsWith("adinsights");

					while (0 < targets.A())
					{
					string target = targets.Lj(0);

					this.Results.Clear();

					this.TargetName = target;

					this.RequestParams.SL("target", target);

					this.RequestParams.QF("URL");

					bool hasNext;

					string nextPage;

					RowList collected;

					bool flag = ValueHelper.ty(nextUrl);

					if (!flag)
					{
						this.RequestParams.SL("URL", nextUrl);
					}

					hasNext = true;

					nextPage = "";

					collected = new RowList();

					this.Filters.v(filterKey, target);

					flag = !isAdInsights;

					if (!flag)
					{
						this.FetchAsyncReport(filterValues, context);
					}
					else 
                    {
                        this.SendRequest(context);
                    }
					
					flag = this.Results.Y() <= 0;

					if (!flag)
					{
						foreach (var result in this.Results)
						{
							collected.Add(result);
						}

						nextPage = ((ResultRow)Results.c(Results.Y() - 1)).SL("Nextpage", 1);

						flag = !paging || ValueHelper.ty(nextPage) || nextUrl != null && nextUrl.Equals(nextPage);

						if (!flag)
						{
							hasNext = true;
						}
						else
						{
							hasNext = false;
						}
					}
					else 
                    {
                        hasNext = false;
                    }

					flag = ValueHelper.ty(nextPage) ? false : paging;

					if (!flag)
					{
						targets.RemoveAt(0);
					}

					flag = collected.Y() <= 0;

					if (!flag)
					{
						this.Results = collected;

						flag = !(targets.A() == 0);

						if (!flag)
						{
							((ResultRow)Results.c(Results.Y() - 1)).Qk("Nextpage");
						}
						else
						{
							((ResultRow)Results.c(Results.Y() - 1)).VZ("Nextpage", (hasNext ? "NextPage=" + nextPage + ";" : "") + "TargetList=" + JoinTargets(targets));
						}

						this.ProcessPage(filterValues, this.Options);

						break;

					}

					nextUrl = null;
					}
		}
		
		protected internal void FetchAsyncReport(KeyedMap<string, string> filterValues, IExecutionContext context)
		{
					bool useAsync = false;

					bool flag = !filterValues.ContainsKey("useasync[=]");

					if (!flag)
					{
						useAsync = ValueHelper.n(filterValues.R("useasync[=]"), useAsync);
					}

					flag = useAsync;

					if (!flag)
					{
						this.SendRequest(context);
					}
					else 
					{
						RequestHelpers.W(this.Request, Connection, RequestParams);

						IRequest originalEndpoint = Endpoint;

						RequestParams.SL("method", "POST");

						ExecuteRequest(Endpoint, this.RequestParams, context);

						RequestParams.SL("method", "GET");

						ResultRow row = (ResultRow)this.Results.c(0);

						string reportRunId = row.T("report_run_id");

						RequestParams.SL("relationtype", "");

						int percentComplete = 0;

						string status = "";

						long now = Timestamp.E().Ex();

						int timeout = this.Connection.p("AsyncTimeout", 300);

						long deadline = now + timeout;

						Endpoint = new AsyncReportRequest();

						string fields = RequestParams.Qt("Fields");

						string fromDateTime = RequestParams.Qt("Fromdatetime");

						string toDateTime = RequestParams.Qt("ToDateTime");

						string extraUrlParameters = RequestParams.Qt("ExtraUrlParameters");

						RequestParams.SL("ID", reportRunId);

						RequestParams.SL("Fields", null);

						RequestParams.SL("Fromdatetime", null);

						RequestParams.SL("ToDateTime", null);

						RequestParams.SL("ExtraUrlParameters", null);

						while (true)
						{
						this.Results.Clear();

						ExecuteRequest(Endpoint, RequestParams, context);

						row = (ResultRow)Results.c(0);

						flag = ValueHelper.ty(row.T("async_percent_completion"));

						if (!flag)
						{
							percentComplete = ValueHelper.tc(row.T("async_percent_completion"));
						}

						flag = ValueHelper.ty(row.T("async_status"));

						if (!flag)
						{
							status = row.T("async_status");
						}

						flag = percentComplete != 100 && !status.Contains("Completed");

						if (!flag)
						{
							break;
						}

						flag = !status.Contains("Skipped") && !status.Contains("Failed");

						if (!flag)
						{
							throw new ApiException("AsyncFailed", string.Concat("Async task failed: ", status));
						}
						
						try
						{
							System.Threading.Thread.Sleep(5000);
						}
						catch (System.Exception)
						{
						}
						
						now = Timestamp.E().Ex();

						flag = now < deadline;

						if (!flag)
						{
							throw new ApiException("Timeout", "Timed out waiting for a response from the Asynchronous service.");
						}
						}

						string originalTarget = RequestParams.Qt("Target");

						RequestParams.SL("Target", reportRunId);

						RequestParams.SL("RelationType", "insights");

						Endpoint = new InsightsRequest();
						this.Results.Clear();

						ExecuteRequest(Endpoint, RequestParams, context);

						Endpoint = originalEndpoint;

						RequestParams.SL("ID", "");

						RequestParams.SL("method", "GET");

						RequestParams.SL("Target", originalTarget);

						RequestParams.SL("Fields", fields);

						RequestParams.SL("Fromdatetime", fromDateTime);

						RequestParams.SL("ToDateTime", toDateTime);

						RequestParams.SL("ExtraUrlParameters", extraUrlParameters);
					}
		}

		private string JoinTargets(StringList targets)
		{
					TextBuilder builder = new TextBuilder();

					StringEnumerator enumerator = targets.c();

					string target;

					bool flag;

					try
					{
						while (enumerator.MoveNext())
						{
							target = enumerator.get_Current();

							builder.NG(string.Concat(builder.A() > 0 ? "," : "", target));
						}
					}
					finally
					{
						flag = enumerator == null;

						if (!flag)
						{
							enumerator.Dispose();
						}
					}

					target = builder.ToString();

					return target;
		}
		
		protected internal void SendRequest(IExecutionContext context)
		{
					bool flag = !Query.GetStatement().GetTableName().ToLower().StartsWith("adinsights");

					if (!flag)
					{
						this.ExecuteThrottled(Endpoint, this.RequestParams, context);
					}
					else 
                    {
                        ExecuteRequest(Endpoint, this.RequestParams, context);
                    }
		}

		public static string ToSnakeCase(string name)
		{
					string lower;

					bool flag = !ValueHelper.ty(name);
				
			if (!flag)
				{
					return "";
				}

					lower = name.ToLower();

					TextBuilder builder = new TextBuilder(name.Length);

					int lastUnderscore = -1;

					bool seenDigit = false;

					for (int index = 0; index < name.Length; index++)
					{
					char ch = name[index];

					bool noUnderscore;

					if (index > 0)
					{
						if (ch < 'A' || ch > 'Z')
						{
							noUnderscore = true;

							if (!seenDigit)
							{
								bool isDigit = ch >= '0' && !(ch > '9');

								seenDigit = isDigit;

								if (isDigit)
								{
									noUnderscore = lastUnderscore >= index - 1;
								}
							}
						}
						else 
                        {
                            noUnderscore = false;
                        }
					}
					else 
                    {
                        noUnderscore = true;
                    }

					flag = noUnderscore;

					if (!flag)
					{
						builder.NG("_");

						lastUnderscore = index;
					}

					builder.NG(lower[index]);
					}

					return builder.ToString();
		}

		public static string GetParameterOrDefault(string key, KeyedMap<string, string> filterValues, ParameterMap parameters)
		{
					string value = "";

					bool flag = !filterValues.ContainsKey((key.ToLower() + "[=]"));

					if (!flag)
					{
						value = filterValues.R(key.ToLower() + "[=]");
					}
					else 
					{
						value = parameters.Qt(key + "default");
					}

					return value;
		}

		protected internal static string[] DefaultParameterNames = new string[]
		{
			"Target",
			"Period",
			"FromDateTime",
			"ToDateTime",
			"offset",
			"Mailbox",
			"Distance",
			"TaggedUser",
			"LocationUser"
		};
		
	}
}

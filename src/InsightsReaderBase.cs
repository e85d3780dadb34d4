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
            Connection = (GraphConnection)context.Get("connection");
            Query = (CData.Sql.SqlParser)context.Get("query");
            Parameters = (CData.Sql.QueryParameterCollection)context.Get("parameters");
            RequestParams = context.NewParameters();
            ThrottleSeconds = Connection.GetConnectionProperty("ThrottleSeconds", ThrottleSeconds);
            ThrottleMaxPercent = ValueHelper.ToDouble(Connection.GetConnectionProperty("ThrottleMaxPercent"), ThrottleMaxPercent);
            ValueHelper.SetValues(this.RequestParams, FieldNames.Operator, FieldNames.Fields, FieldNames.ExtraUrlParameters, FieldNames.Format, "EQUALS", null, null, "json");
            RequestHelpers.SetRelationType(context, RequestParams);
            ValueHelper.Copy(context.Inputs(), RequestParams, false);
            this.SearchTerms = RequestHelpers.SearchTerms(context, this.Connection);
            this.TargetName = RequestHelpers.Target(context, this.Connection);
            this.Options.SetEnhancedSql(ValueHelper.ToBool(RequestParams.Get("SupportEnhancedSQL"), true));
            this.MaxRequestRetries = Connection.GetConnectionProperty("MaximumRequestRetries", this.MaxRequestRetries);
            this.RetryWaitTime = this.Connection.GetConnectionProperty("RetryWaitTime", this.RetryWaitTime);
        }
		
		internal sealed class ThrottleEntry
		{
			public Timestamp LastUpdate = null;
			public double Percent = 0;
		}
		
		private static KeyedMap<string, ThrottleEntry> Throttles = new KeyedMap<string, ThrottleEntry>();
		
		public static string EnsureTrailingSlash(string url)
		{
			bool flag = ValueHelper.IsEmpty(url);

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
					RequestHelpers.SetTarget(this.Request, Connection, parameters);

					ThrottleEntry entry = null;

					ResultRow row;

					string percent;

					bool flag = !Throttles.Contains(Connection.ConnectionString());

					if (!flag)
					{
						entry = Throttles.Get(Connection.ConnectionString());

						flag = !(entry.Percent >= ThrottleMaxPercent);

						if (!flag)
						{
                            while( Timestamp.Now().UnixSeconds() - entry.LastUpdate.UnixSeconds() < ThrottleSeconds )
                            {
                                System.Threading.Thread.Sleep(1000);
                            }
						}
					}
					else
					{
						entry = new ThrottleEntry();

						entry.LastUpdate = Timestamp.Now();

						Throttles.Put(Connection.ConnectionString(), entry);
					}

					ExecuteRequest(endpoint, parameters, context);

					flag = Results.Size() <= 0;

					if (!flag)
					{
						row = (ResultRow)Results.Get(0);

						percent = row.Get("throttlepercent");

						flag = ValueHelper.IsEmpty(percent);

						if (!flag)
						{
							entry.Percent = ValueHelper.ToDouble(percent, 0.0D) * 100;

							entry.LastUpdate = Timestamp.Now();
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

					RequestHelpers.SetTarget(this.Request, Connection, parameters);

					flag = this.Request == null;

					if (!flag)
					{
						this.Request.Execute(endpoint, parameters, context, this.Request.NewParameters());
					}
		}

		protected internal void ReadRowLimit()
		{
					bool flag = !this.Options.EnhancedSql();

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

					CData.Sql.ColumnInfo[] columnInfos = ColumnReader.Read(Connection, table.GetCatalog(), table.GetSchema(), table.GetName());

					this.Columns = new ColumnSet(columnInfos);
		}
		

		protected internal bool PrepareMediaFields()
		{
					bool attached = false;

					for (int index = 0; index < this.Columns.Count(); index++)
					{
					bool isReadOnly = this.Columns.IsReadOnly(index);

					bool flag = isReadOnly || this.Columns.Name(index).ToLower().Equals("target") || this.Columns.Name(index).ToLower().Equals("accountid") || this.Columns.Name(index).ToLower().Equals("id");

					if (!flag)
					{
                        string name = this.Columns.Name(index);

                        string fieldName = this.Columns.Attribute(index, "other:internalcolumnname");

						string fieldValue = this.RequestParams.Get(name);

						flag = this.RequestParams.Get(name) == null;

						if (!flag)
						{
							this.RequestParams.Set("FieldType#", this.Columns.DataType(index).ToString());

							flag = !ValueHelper.SameText(Columns.TableName(0), "Posts");

							if (!flag)
							{
								flag = !ValueHelper.SameText(name, "Link") || !CData.Sql.StatementType.INSERT.Equals(Query.GetStatementType()) || !ValueHelper.ToBool(Connection.GetConnectionProperty("UploadLinkedMedia"), false) ? true : attached;   
								if (!flag)
								{
									string mediaId = this.UploadMedia(this.RequestParams.Get(name));

									flag = ValueHelper.IsEmpty(mediaId);

									if (!flag)
									{
										flag = !ValueHelper.SameText(mediaId, "video");

										if (!flag)
										{
											return false;
										}

										flag = ValueHelper.SameText("notlocalmedia", mediaId);
	
										if (!flag)
										{
											fieldName = "attached_media";

											fieldValue = string.Concat("[{\"media_fbid\":\"", mediaId, "\"}]");

											attached = true;

											flag = !ValueHelper.IsEmpty(this.RequestParams.Get("Target"));

											if (!flag)
											{
												this.RequestParams.Set("Target", "me");
											}
                                        }
                                    }
                                }
                                else
                                {
                                    flag = !ValueHelper.SameText(name, "ObjectId") ? true : attached;

                                    if (!flag)
                                    {
                                        fieldName = "attached_media";

                                        fieldValue = string.Concat("[{\"media_fbid\":\"", fieldValue, "\"}]");

                                        attached = true;
                                    }
							    }
						    }
						    this.RequestParams.Set("FieldName#", fieldName);

						    this.RequestParams.Set("Fieldvalue#", fieldValue);
					    }
				    }
					}

					return true;
		}

		private string UploadMedia(string source)
		{
					string mediaType = MediaRequest.MediaType(source);

					string result;
				
			bool flag = !ValueHelper.SameText("notlocalmedia", mediaType);

					if (!flag)
					{
						result = "notlocalmedia";
					}
					else
					{
							ParameterMap mediaParams = Request.NewParameters();

							ValueHelper.Copy(this.RequestParams, mediaParams, false);

							mediaParams.Set("Source", source);

							mediaParams.Set("MediaType", mediaType);

							flag = !ValueHelper.SameText(mediaType, "videos");

							if (!flag)
							{
								mediaParams.Set("Title", this.Request.Input("message"));

								mediaParams.Set("Description", this.Request.Input("description"));

								mediaParams.Set("Caption", this.Request.Input("caption"));

								mediaParams.Set("Target", this.Request.Input("target"));

								this.Request.Run(new MediaRequest(), mediaParams);

								result = "video";
							}
							else
							{
								mediaParams.Set("published", "" + false);

								ParameterMap[] uploaded = this.Request.Fetch(new MediaRequest(), mediaParams);

								string id = "";

								flag = uploaded.Length <= 0;

								if (!flag)
								{
									id = uploaded[0].Get("Id");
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

					bool flag = ValueHelper.IsEmpty(this.Request.Input("rows@next")) || !(this.Request.Input("rows@next").IndexOf("|") > 0);

					if (!flag)
					{
						pageCount = Int32.Parse(ValueHelper.Split(this.Request.Input("rows@next"), "|")[1]);
					}

					Timestamp parser = new Timestamp();

					string fromText = this.Request.Input("fromdatetime") == null ? RequestParams.Get("fromdatetime") : this.Request.Input("fromdatetime");

					string toText = this.Request.Input("todatetime") == null ? RequestParams.Get("todatetime") : this.Request.Input("todatetime");

					Timestamp fromDate = null;

					Timestamp toDate = null;

					flag = ValueHelper.IsEmpty(TargetName);

					if (!flag)
					{
						Filters.Put("target", TargetName);
					}

					flag = ValueHelper.IsEmpty(SearchTerms);

					if (!flag)
					{
						Filters.Put("searchterms", SearchTerms);
					}

					flag = ValueHelper.IsEmpty(fromText);

					if (!flag)
					{
						fromDate = parser.Parse(fromText, false, true);
					}

					flag = ValueHelper.IsEmpty(toText);

					if (!flag)
					{
						toDate = parser.Parse(toText, false, true);
					}

					string[] extraNames =
					{
						""
					};

					flag = ExtraFields == null;

					if (!flag)
					{
						extraNames = ExtraFields.Names();
					}

					for (int rowIndex = 0; rowIndex < Results.Size(); rowIndex++)
					{
					ResultRow row = (ResultRow)Results.Get(rowIndex);

					string rowTime = row.Get("created_time");

					flag = !ValueHelper.IsEmpty(rowTime);

					if (!flag)
					{
						rowTime = row.Get("updated_time");
					}

					flag = ValueHelper.IsEmpty(rowTime);

					if (!flag)
					{
						flag = fromDate == null || rowTime == null;

						if (!flag)
						{
							Timestamp rowDate = parser.ParseApiTime(rowTime);

							flag = fromDate.CompareTo(rowDate) <= 0;

							if (!flag)
							{
								continue;
							}
						}

						flag = toDate == null || rowTime == null;

						if (!flag)
						{
							Timestamp rowDate = parser.ParseApiTime(rowTime);
							
							flag = toDate.CompareTo(rowDate) >= 0;

							if (!flag)
							{
								continue;
							}
						}
					}

					int actionCount = row.CountOf("actions_action_type");

					for (int actionIndex = 0; actionIndex < actionCount; actionIndex++)
					{
						string actionType = row.GetAt("actions_action_type", actionIndex + 1);

						string actionValue = row.GetAt("actions_value", actionIndex + 1);

						row.Set(ValueHelper.ToIdentifier(actionType), actionValue);
					}

					for (int columnIndex = 0; columnIndex < this.Columns.Count(); columnIndex++)
					{
                    string internalName = this.Columns.Attribute(columnIndex, "other:internalcolumnname");
					flag = ValueHelper.IsEmpty(internalName);

					if (!flag)
					{
						flag = internalName.IndexOf("col.") <= -1;

						if (!flag)
						{
							string suffix = "";

							string prefix = internalName.IndexOf("col.") == 0 ? "" : StringSlicer.Slice(internalName, 0, internalName.IndexOf("col."));

							string key = StringSlicer.Slice(internalName, (internalName.IndexOf("col.") + 4));

							flag = key.IndexOf('_') <= -1;

							if (!flag)
							{
								suffix = StringSlicer.Slice(key, key.IndexOf('_'));

								key = StringSlicer.Slice(key, 0, key.IndexOf('_'));
							}

							flag = options == null || !(options.Values(key).Size() > 0);

							if (!flag)
							{
								StringList values = options.Values(key);
                                StringEnumerator enumerator = values.Enumerate();
								try 
                                {

									while (enumerator.MoveNext())
									{
										string value = enumerator.Current;

										string candidate = string.Concat(prefix, ToSnakeCase(value), suffix);

										flag = ValueHelper.IsEmpty(row.Get(candidate));

										if (!flag)
										{
											internalName = candidate;

											row.Set(key, value);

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

						string cellValue = row.Get(internalName);

						flag = this.Columns.DataType(columnIndex) != DbType.DateTime && this.Columns.DataType(columnIndex) != DbType.Date || ValueHelper.IsEmpty(cellValue) || !ValueHelper.IsInteger(cellValue);

						if (!flag)
						{
							Timestamp time = Timestamp.FromUnixSeconds(ValueHelper.ToLong(cellValue, 0), true);

							cellValue = string.Concat(time.Date(), " ", time.Time());
						}
						else
						{
							flag = !(this.Columns.DataType(columnIndex) == DbType.Time) || ValueHelper.IsEmpty(cellValue) || !ValueHelper.IsInteger(cellValue);

							if (!flag)
							{
								Timestamp time = Timestamp.FromUnixSeconds(ValueHelper.ToLong(cellValue, 0), true);

								cellValue = time.Format("");
							}
						}

						row.Set(this.Columns.Name(columnIndex), cellValue);
					}
					}

					flag = ExtraFields == null;

					if (!flag)
					{
						for (int extraIndex = 0; extraIndex < extraNames.Length; extraIndex++)
						{
							this.Request.SetOutput(extraNames[extraIndex], ExtraFields.Get(extraNames[extraIndex]));
						}
					}

					ResultRow output = Request.CurrentRow();

					output.CopyFrom(row.Entries());

					pageCount++;

					flag = ValueHelper.IsEmpty(output.GetAt("Nextpage", 1));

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
							this.Request.SetOutput("rows@next", "" + output.GetAt("Nextpage", 1) + "|" + pageCount);
						}
					}

					KeyEnumerator keys = Filters.GetKeys();

					while (keys.HasNext())
					{
						string filterKey = (String)keys.Next();

						this.Request.SetOutput(filterKey, Filters.Get(filterKey));
					}

					this.Request.FinishRow();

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

					bool flag = ValueHelper.IsEmpty(context.Input(name));

					if (!flag)
					{
						target.Set(name, context.Input(name));

						copy.Set(name, context.Input(name));
					}
					}
		}

		protected internal void FetchTargets(StringList targets, IExecutionContext context, bool paging, string filterKey, KeyedMap<string, string> filterValues, string nextUrl)
		{
					bool isAdInsights = Query.GetSelect().GetTableName().ToLower().StartsWith("adinsights");

					while (0 < targets.Size())
					{
					string target = targets.Get(0);

					this.Results.Clear();

					this.TargetName = target;

					this.RequestParams.Set("target", target);

					this.RequestParams.Remove("URL");

					bool hasNext;

					string nextPage;

					RowList collected;

					bool flag = ValueHelper.IsEmpty(nextUrl);

					if (!flag)
					{
						this.RequestParams.Set("URL", nextUrl);
					}

					hasNext = true;

					nextPage = "";

					collected = new RowList();

					this.Filters.Put(filterKey, target);

					flag = !isAdInsights;

					if (!flag)
					{
						this.FetchAsyncReport(filterValues, context);
					}
					else 
                    {
                        this.SendRequest(context);
                    }
					
					flag = this.Results.Size() <= 0;

					if (!flag)
					{
						foreach (var result in this.Results)
						{
							collected.Add(result);
						}

						nextPage = ((ResultRow)Results.Get(Results.Size() - 1)).GetAt("Nextpage", 1);

						flag = !paging || ValueHelper.IsEmpty(nextPage) || nextUrl != null && nextUrl.Equals(nextPage);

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

					flag = ValueHelper.IsEmpty(nextPage) ? false : paging;

					if (!flag)
					{
						targets.RemoveAt(0);
					}

					flag = collected.Size() <= 0;

					if (!flag)
					{
						this.Results = collected;

						flag = !(targets.Size() == 0);

						if (!flag)
						{
							((ResultRow)Results.Get(Results.Size() - 1)).Remove("Nextpage");
						}
						else
						{
							((ResultRow)Results.Get(Results.Size() - 1)).Set("Nextpage", (hasNext ? "NextPage=" + nextPage + ";" : "") + "TargetList=" + JoinTargets(targets));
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
						useAsync = ValueHelper.ToBool(filterValues.Get("useasync[=]"), useAsync);
					}

					flag = useAsync;

					if (!flag)
					{
						this.SendRequest(context);
					}
					else 
					{
						RequestHelpers.SetTarget(this.Request, Connection, RequestParams);

						IRequest originalEndpoint = Endpoint;

						RequestParams.Set("method", "POST");

						ExecuteRequest(Endpoint, this.RequestParams, context);

						RequestParams.Set("method", "GET");

						ResultRow row = (ResultRow)this.Results.Get(0);

						string reportRunId = row.Get("report_run_id");

						RequestParams.Set("relationtype", "");

						int percentComplete = 0;

						string status = "";

						long now = Timestamp.Now().UnixSeconds();

						int timeout = this.Connection.GetConnectionProperty("AsyncTimeout", 300);

						long deadline = now + timeout;

						Endpoint = new AsyncReportRequest();

						string fields = RequestParams.Get("Fields");

						string fromDateTime = RequestParams.Get("Fromdatetime");

						string toDateTime = RequestParams.Get("ToDateTime");

						string extraUrlParameters = RequestParams.Get("ExtraUrlParameters");

						RequestParams.Set("ID", reportRunId);

						RequestParams.Set("Fields", null);

						RequestParams.Set("Fromdatetime", null);

						RequestParams.Set("ToDateTime", null);

						RequestParams.Set("ExtraUrlParameters", null);

						while (true)
						{
						this.Results.Clear();

						ExecuteRequest(Endpoint, RequestParams, context);

						row = (ResultRow)Results.Get(0);

						flag = ValueHelper.IsEmpty(row.Get("async_percent_completion"));

						if (!flag)
						{
							percentComplete = ValueHelper.ToInt(row.Get("async_percent_completion"));
						}

						flag = ValueHelper.IsEmpty(row.Get("async_status"));

						if (!flag)
						{
							status = row.Get("async_status");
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
						
						now = Timestamp.Now().UnixSeconds();

						flag = now < deadline;

						if (!flag)
						{
							throw new ApiException("Timeout", "Timed out waiting for a response from the Asynchronous service.");
						}
						}

						string originalTarget = RequestParams.Get("Target");

						RequestParams.Set("Target", reportRunId);

						RequestParams.Set("RelationType", "insights");

						Endpoint = new InsightsRequest();
						this.Results.Clear();

						ExecuteRequest(Endpoint, RequestParams, context);

						Endpoint = originalEndpoint;

						RequestParams.Set("ID", "");

						RequestParams.Set("method", "GET");

						RequestParams.Set("Target", originalTarget);

						RequestParams.Set("Fields", fields);

						RequestParams.Set("Fromdatetime", fromDateTime);

						RequestParams.Set("ToDateTime", toDateTime);

						RequestParams.Set("ExtraUrlParameters", extraUrlParameters);
					}
		}

		private string JoinTargets(StringList targets)
		{
					TextBuilder builder = new TextBuilder();

					StringEnumerator enumerator = targets.Enumerate();

					string target;

					bool flag;

					try
					{
						while (enumerator.MoveNext())
						{
							target = enumerator.Current;

							builder.Append(string.Concat(builder.Length() > 0 ? "," : "", target));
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

					return builder.ToString();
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

					bool flag = !ValueHelper.IsEmpty(name);
				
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
						builder.Append("_");

						lastUnderscore = index;
					}

					builder.Append(lower[index]);
					}

					return builder.ToString();
		}

		public static string GetParameterOrDefault(string key, KeyedMap<string, string> filterValues, ParameterMap parameters)
		{
					string value = "";

					bool flag = !filterValues.ContainsKey((key.ToLower() + "[=]"));

					if (!flag)
					{
						value = filterValues.Get(key.ToLower() + "[=]");
					}
					else 
					{
						value = parameters.Get(key + "default");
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

/*
 * Reads and writes group master, theme master and shop-theme rows held behind a remote HTTP
 * endpoint, choosing the table and mode by the path appended to Url. Most methods build a
 * one-element JSON array, pass it through EncryptJsonString and post it as the form field json
 * from a WebClient made by GetWebClient, making up to five attempts. Read methods pass the reply
 * through DecryptJsonString, deserialize it into dictionaries and map each row to an entity,
 * logging and skipping rows whose key or date fields fail to parse. Write and delete methods count
 * only a raw reply of exactly "0" as success, and each method writes a Log.Output entry when its
 * attempts run out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using System.Net;
using System.Security.Cryptography;
using System.IO;
using System.Runtime.Serialization.Json;

namespace ValriTia
{
	public static partial class PhpAccess
	{
		#region "グループマスタ"
		/// <summary>
		/// 指定したグループを取得
		/// </summary>
		/// <param name="prmBelmeniaId"></param>
		/// <returns></returns>
		public static List<GroupMasterEntity> SelectGroupMaster(string prmBelmeniaId)
		{
			// IsOK becomes true only once a non-empty reply has been parsed, and it decides
			// whether the final failure log is written. The returned list is empty on failure, on
			// no rows and when every row is skipped, so the result alone does not tell these cases
			// apart.
			bool IsOK = false;
			string resJson = string.Empty;
			string prmJson = string.Empty;
			List<GroupMasterEntity> retList = new List<GroupMasterEntity>();

			// Each pass rebuilds the request and uses a fresh WebClient; a thrown exception or an
			// empty decrypted reply leads to the next pass, so at most five posts are made.
			for(var cnt = 0; cnt < 5; cnt++)
			{
				// The id is placed between quotes as a JSON string, e.g. prmBelmeniaId "A1" gives
				// [{"json":{"belmenia_id":"A1"}}].
				prmJson = "[{\"json\":{\"belmenia_id\":\"" + prmBelmeniaId + "\"}}]";

				using (WebClient wc = GetWebClient())
				{
					wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
					try
					{
						resJson = wc.UploadString(Url + "table:m_group/mode:select/", "json=" + EncryptJsonString(prmJson));
						resJson = DecryptJsonString(resJson);
					}
					catch (Exception ex)
					{
						// The exception text takes the place of the reply so that, if all five
						// attempts throw, the failure log shows the last exception.
						resJson = ex.ToString();
						continue;
					}
				}
				// An empty reply does not count as an answer and triggers another attempt; any
				// other text is parsed as JSON, and the loop ends after this one parse.
				if (resJson != string.Empty)
				{
					JavaScriptSerializer js = new JavaScriptSerializer();
					// Each row arrives as a dictionary keyed by column name; the casts below
					// expect each of these columns to be present and to hold a string or null.
					List<Dictionary<string, object>> llRes = js.Deserialize<List<Dictionary<string, object>>>(resJson);
					if (llRes.Count > 0)
					{
						foreach (Dictionary<string, object> dRecord in llRes)
						{
							string workBelmeniaId = (string)dRecord["belmenia_id"];
							string workGroupId = (string)dRecord["group_id"];
							string workGroupName = (string)dRecord["group_name"];
							string workRegistDate = (string)dRecord["regist_date"];
							string workUpdateDate = (string)dRecord["update_date"];
							// Problems found in this row are gathered here; a builder that is
							// still empty at the end means the row is valid and is added.
							StringBuilder sbAddErrorMsg = new StringBuilder();
							GroupMasterEntity resGroup = new GroupMasterEntity();
							// belmenia_id and group_id are required, so an empty or null value
							// marks the row as bad, while group_name is copied as it is, including
							// null.
							if (!string.IsNullOrEmpty(workBelmeniaId))
							{
								resGroup.BelmeniaID = workBelmeniaId;
							}
							else
							{
								sbAddErrorMsg.Append("belmenia_idが空です\r\n");
							}
							if (!string.IsNullOrEmpty(workGroupId))
							{
								resGroup.GroupID = workGroupId;
							}
							else
							{
								sbAddErrorMsg.Append("group_idが空です\r\n");
							}
							resGroup.GroupName = workGroupName;
							// Dates are optional: an empty value leaves the entity's own default
							// in place, but a non-empty value that DateTime.TryParse rejects under
							// the current culture marks the row as bad.
							if (!string.IsNullOrEmpty(workRegistDate))
							{
								DateTime tworkRegistDate = CommonDefine.NullDate;
								if (DateTime.TryParse(workRegistDate, out tworkRegistDate))
								{
									resGroup.RegistDate = tworkRegistDate;
								}
								else
								{
									sbAddErrorMsg.Append("regist_dateエラー[" + workRegistDate + "]\r\n");
								}
							}
							if (!string.IsNullOrEmpty(workUpdateDate))
							{
								DateTime tworkUpdateDate = CommonDefine.NullDate;
								if (DateTime.TryParse(workUpdateDate, out tworkUpdateDate))
								{
									resGroup.UpdateDate = tworkUpdateDate;
								}
								else
								{
									sbAddErrorMsg.Append("update_dateエラー[" + workUpdateDate + "]\r\n");
								}
							}
							// A bad row is reported with all its problems in one log entry that
							// ends with the requested id, and it is left out of the result; later
							// rows are still processed.
							if (!string.IsNullOrEmpty(sbAddErrorMsg.ToString()))
							{
								sbAddErrorMsg.Append("BelmeniaID[" + prmBelmeniaId + "]データをスキップします");
								Log.Output(Log.LogKindError, "データエラー", sbAddErrorMsg.ToString());
							}
							else
							{
								retList.Add(resGroup);
							}
						}
					}
					// Reached after any non-empty reply, even when no row survived, so an empty
					// list with no failure log means the server did answer.
					IsOK = true;
					break;
				}
			}
			// Logged only when all five attempts threw or came back empty; the entry holds the
			// request JSON before encryption and the last reply or exception text.
			if (!IsOK)
			{
				Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + prmJson + "\r\nResponse:\r\n" + resJson);
			}

			return retList;
		}
		/// <summary>
		/// 指定したグループを削除
		/// </summary>
		/// <param name="prmGroup"></param>
		/// <returns></returns>
		public static bool DeleteGroupMaster(GroupMasterEntity prmGroup)
		{
			// The row is identified by both belmenia_id and group_id taken from prmGroup; the
			// return value is true only when a post got back "0".
			bool IsOK = false;
			string resJson = string.Empty;
			string prmJson = string.Empty;

			for (var cnt = 0; cnt < 5; cnt++)
			{
				prmJson = "[{\"json\":{\"belmenia_id\":\"" + prmGroup.BelmeniaID + "\",\"group_id\":\"" + prmGroup.GroupID + "\"}}]";

				using (WebClient wc = GetWebClient())
				{
					wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
					try
					{
						// The reply is not passed through DecryptJsonString, so success requires
						// the raw body to be exactly "0".
						resJson = wc.UploadString(Url + "table:m_group/mode:delete/", "json=" + EncryptJsonString(prmJson));
					}
					catch (Exception ex)
					{
						resJson = ex.ToString();
						continue;
					}
				}
				// Any reply other than "0", not only an exception, leads to another attempt, so
				// the same delete can be posted up to five times.
				if (resJson == "0")
				{
					IsOK = true;
					break;
				}
			}
			if (!IsOK)
			{
				Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + prmJson + "\r\nResponse:\r\n" + resJson);
			}

			return IsOK;
		}
		#endregion

		#region "テーママスタ"

		/// <summary>
		/// テーママスタ全件取得
		/// </summary>
		/// <returns></returns>
		public static List<ThemeMasterEntity> FindThemeMaster()
		{
			// Rows from every page fetched are gathered into retList, which is returned even when
			// a later page fails, so a partial list can come back together with a failure log.
			bool IsOK = false;
			string resJson = string.Empty;
			List<ThemeMasterEntity> retList = new List<ThemeMasterEntity>();

			// Pages 1 to 10 are requested with a limit of 5000 each, so at most 50,000 theme rows
			// can be read by one call.
			for (int i = 1; i <= 10; i++)
			{
				bool IsGet = false;
				// Retry loop for a single page: up to five posts, with IsGet set on the first post
				// that does not throw.
				for (var cnt = 0; cnt < 5; cnt++)
				{
					using (WebClient wc = GetWebClient())
					{
						try
						{
							// No Content-Type header is set and the body is only json= with no
							// payload; the page number travels in the URL, e.g. page 3 gives
							// table:m_theme/mode:find/limit:5000/page:3/.
							resJson = wc.UploadString(Url + "table:m_theme/mode:find/limit:5000/page:" + i.ToString() + "/", "json=");

							// A raw "1011" reply is kept as it came, without DecryptJsonString, so
							// the check below can end the page loop.
							if(resJson == "1011")
							{
								IsGet = true;
								break;
							}
							resJson = DecryptJsonString(resJson);
							IsGet = true;
							break;
						}
						catch (Exception ex)
						{
							resJson = ex.ToString();
							continue;
						}
					}
				}
				// When all five attempts for a page threw, IsOK is set back to false even if
				// earlier pages succeeded, so the failure log is written and no further pages are
				// requested.
				if (!IsGet)
				{
					IsOK = false;
					break;
				}
				// An empty decrypted reply skips this page without ending the loop, and the next
				// page is still requested.
				if (resJson != string.Empty)
				{
					// "1011" ends paging; if it arrives on page 1, IsOK is still false, so the
					// failure log is written with "1011" as its text.
					if (resJson == "1011")
					{
						break;
					}
					JavaScriptSerializer js = new JavaScriptSerializer();
					List<Dictionary<string, object>> llRes = js.Deserialize<List<Dictionary<string, object>>>(resJson);
					// IsOK is set before the rows are checked, so a page whose rows are all
					// skipped still counts as success.
					IsOK = true;
					if (llRes.Count > 0)
					{
						foreach (Dictionary<string, object> dRecord in llRes)
						{
							string workThemeID = (string)dRecord["theme_id"];
							string workPrefID = (string)dRecord["pref_id"];
							string workThemeName = (string)dRecord["theme_name"];
							string workThemeUrl = (string)dRecord["theme_url"];
							string workCheckError = (string)dRecord["check_error"];
							string workRegistDate = (string)dRecord["regist_date"];
							string workUpdateDate = (string)dRecord["update_date"];

							StringBuilder sbAddErrorMsg = new StringBuilder();
							ThemeMasterEntity resTheme = new ThemeMasterEntity();
							// theme_id must be a non-empty string that long.TryParse accepts, e.g.
							// "120" gives 120, while "12a" or "" marks the row as bad; pref_id,
							// theme_name, theme_url and check_error are copied without checks.
							if (!string.IsNullOrEmpty(workThemeID))
							{
								long tworkThemeID = 0;
								if (long.TryParse(workThemeID, out tworkThemeID))
								{
									resTheme.ThemeID = tworkThemeID;
								}
								else
								{
									sbAddErrorMsg.Append("theme_idエラー[" + workThemeID + "]\r\n");
								}
							}
							else
							{
								sbAddErrorMsg.Append("theme_idが空です\r\n");
							}
							resTheme.PrefID = workPrefID;
							resTheme.ThemeName = workThemeName;
							resTheme.ThemeUrl = workThemeUrl;
							resTheme.CheckError = workCheckError;
							if (!string.IsNullOrEmpty(workRegistDate))
							{
								DateTime tworkRegistDate = CommonDefine.NullDate;
								if (DateTime.TryParse(workRegistDate, out tworkRegistDate))
								{
									resTheme.RegistDate = tworkRegistDate;
								}
								else
								{
									sbAddErrorMsg.Append("regist_dateエラー[" + workRegistDate + "]\r\n");
								}
							}
							if (!string.IsNullOrEmpty(workUpdateDate))
							{
								DateTime tworkUpdateDate = CommonDefine.NullDate;
								if (DateTime.TryParse(workUpdateDate, out tworkUpdateDate))
								{
									resTheme.UpdateDate = tworkUpdateDate;
								}
								else
								{
									sbAddErrorMsg.Append("update_dateエラー[" + workUpdateDate + "]\r\n");
								}
							}
							if (!string.IsNullOrEmpty(sbAddErrorMsg.ToString()))
							{
								// The log entry shows the raw theme_id text, so a row without a
								// usable id can still be traced.
								sbAddErrorMsg.Append("ThemeID[" + workThemeID + "]データをスキップします");
								Log.Output(Log.LogKindError, "データエラー", sbAddErrorMsg.ToString());
							}
							else
							{
								retList.Add(resTheme);
							}
						}
					}
				}
			}
			// Only the last reply or exception text is logged, because this method sends no
			// request JSON.
			if (!IsOK)
			{
				Log.Output(Log.LogKindError, "全件取得失敗", resJson);
			}

			return retList;
		}

		/// <summary>
		/// テーママスタ取得
		/// </summary>
		/// <param name="prmShopId"></param>
		/// <returns></returns>
		public static ThemeMasterEntity SelectThemeMaster(long prmShopId)
		{
			// The value of prmShopId is sent as theme_id. The first valid row of the reply is
			// returned; when no row is valid, the server returns none or every attempt fails, a
			// new unfilled ThemeMasterEntity comes back instead of null.
			bool IsOK = false;
			string resJson = string.Empty;
			string prmJson = string.Empty;
			ThemeMasterEntity resTheme = new ThemeMasterEntity();

			for (var cnt = 0; cnt < 5; cnt++)
			{
				prmJson = "[{\"json\":{\"theme_id\":\"" + prmShopId.ToString() + "\"}}]";

				using (WebClient wc = GetWebClient())
				{
					wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
					try
					{
						resJson = wc.UploadString(Url + "table:m_theme/mode:select/", "json=" + EncryptJsonString(prmJson));
						resJson = DecryptJsonString(resJson);
					}
					catch (Exception ex)
					{
						resJson = ex.ToString();
						continue;
					}
				}
				if (resJson != string.Empty)
				{
					JavaScriptSerializer js = new JavaScriptSerializer();
					List<Dictionary<string, object>> llRes = js.Deserialize<List<Dictionary<string, object>>>(resJson);
					if (llRes.Count > 0)
					{
						// Rows are checked in reply order; invalid ones are logged and passed
						// over, and the loop stops at the first row that passes every check.
						foreach (Dictionary<string, object> dRecord in llRes)
						{
							string workThemeID = (string)dRecord["theme_id"];
							string workPrefID = (string)dRecord["pref_id"];
							string workThemeName = (string)dRecord["theme_name"];
							string workThemeUrl = (string)dRecord["theme_url"];
							string workCheckError = (string)dRecord["check_error"];
							string workRegistDate = (string)dRecord["regist_date"];
							string workUpdateDate = (string)dRecord["update_date"];
							StringBuilder sbAddErrorMsg = new StringBuilder();
							ThemeMasterEntity tresTheme = new ThemeMasterEntity();
							if (!string.IsNullOrEmpty(workThemeID))
							{
								long tworkThemeID = 0;
								if (long.TryParse(workThemeID, out tworkThemeID))
								{
									tresTheme.ThemeID = tworkThemeID;
								}
								else
								{
									sbAddErrorMsg.Append("theme_idエラー[" + workThemeID + "]\r\n");
								}
							}
							else
							{
								sbAddErrorMsg.Append("theme_idが空です\r\n");
							}
							tresTheme.PrefID = workPrefID;
							tresTheme.ThemeName = workThemeName;
							tresTheme.ThemeUrl = workThemeUrl;
							tresTheme.CheckError = workCheckError;
							if (!string.IsNullOrEmpty(workRegistDate))
							{
								DateTime tworkRegistDate = CommonDefine.NullDate;
								if (DateTime.TryParse(workRegistDate, out tworkRegistDate))
								{
									tresTheme.RegistDate = tworkRegistDate;
								}
								else
								{
									sbAddErrorMsg.Append("regist_dateエラー[" + workRegistDate + "]\r\n");
								}
							}
							if (!string.IsNullOrEmpty(workUpdateDate))
							{
								DateTime tworkUpdateDate = CommonDefine.NullDate;
								if (DateTime.TryParse(workUpdateDate, out tworkUpdateDate))
								{
									tresTheme.UpdateDate = tworkUpdateDate;
								}
								else
								{
									sbAddErrorMsg.Append("update_dateエラー[" + workUpdateDate + "]\r\n");
								}
							}
							if (!string.IsNullOrEmpty(sbAddErrorMsg.ToString()))
							{
								sbAddErrorMsg.Append("ThemeID[" + workThemeID + "]データをスキップします");
								Log.Output(Log.LogKindError, "データエラー", sbAddErrorMsg.ToString());
							}
							else
							{
								// resTheme is replaced only here, so the default entity stays in
								// place when every row is bad.
								resTheme = tresTheme;
								break;
							}
						}
					}
					// The retry loop ends after any non-empty reply, whether or not a valid row
					// was found.
					IsOK = true;
					break;
				}
			}
			if (!IsOK)
			{
				Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + prmJson + "\r\nResponse:\r\n" + resJson);
			}

			return resTheme;
		}
		/// <summary>
		/// テーママスタ更新
		/// </summary>
		/// <param name="prmTheme"></param>
		public static void UpdateThemeMaster(ThemeMasterEntity prmTheme)
		{
			// The method returns nothing, so failure shows only in the log and callers cannot see
			// whether the update was applied.
			bool IsOK = false;
			string resJson = string.Empty;
			string prmJson = string.Empty;

			for (var cnt = 0; cnt < 5; cnt++)
			{
				// DataContractJsonSerializer decides which members are sent and under what JSON
				// names from the entity's data contract, and writes DateTime members in its
				// "\/Date(...)\/" form; the text then goes through ConvertDateFormat before
				// wrapping.
				var serializer = new DataContractJsonSerializer(typeof(ThemeMasterEntity));
				using (var ms = new MemoryStream())
				{
					serializer.WriteObject(ms, prmTheme);
					prmJson = Encoding.UTF8.GetString(ms.ToArray());
				}
				prmJson = ConvertDateFormat(prmJson);

				// The serialized object becomes the json member of a one-element array; unlike
				// UpdateShopTheme, no separate key object is sent.
				prmJson = "[{\"json\":" + prmJson + "}]";

				using (WebClient wc = GetWebClient())
				{
					wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
					try
					{
						resJson = wc.UploadString(Url + "table:m_theme/mode:update/", "json=" + EncryptJsonString(prmJson));
					}
					catch (Exception ex)
					{
						resJson = ex.ToString();
						continue;
					}
				}

				// Success needs the raw reply "0"; any other reply leads to another attempt, so
				// the update may be posted up to five times.
				if (resJson == "0")
				{
					IsOK = true;
					break;
				}
			}
			if (!IsOK)
			{
				Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + prmJson + "\r\nResponse:\r\n" + resJson);
			}
		}
		/// <summary>
		/// テーママスタ挿入
		/// </summary>
		/// <param name="prmTheme"></param>
		public static void InsertThemeMaster(ThemeMasterEntity prmTheme)
		{
			// Follows the same steps as UpdateThemeMaster but posts to mode:insert; a reply other
			// than "0" is retried up to five posts, and failure is only logged.
			bool IsOK = false;
			string resJson = string.Empty;
			string prmJson = string.Empty;

			for (var cnt = 0; cnt < 5; cnt++)
			{
				var serializer = new DataContractJsonSerializer(typeof(ThemeMasterEntity));
				using (var ms = new MemoryStream())
				{
					serializer.WriteObject(ms, prmTheme);
					prmJson = Encoding.UTF8.GetString(ms.ToArray());
				}
				prmJson = ConvertDateFormat(prmJson);

				prmJson = "[{\"json\":" + prmJson + "}]";

				using (WebClient wc = GetWebClient())
				{
					wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
					try
					{
						resJson = wc.UploadString(Url + "table:m_theme/mode:insert/", "json=" + EncryptJsonString(prmJson));
					}
					catch (Exception ex)
					{
						resJson = ex.ToString();
						continue;
					}
				}

				if (resJson == "0")
				{
					IsOK = true;
					break;
				}
			}
			if (!IsOK)
			{
				Log.Output(Log.LogKindError, "挿入失敗", "json:\r\n" + prmJson + "\r\nResponse:\r\n" + resJson);
			}
		}
		/// <summary>
		/// テーママスタ削除
		/// </summary>
		/// <param name="prmThemeId"></param>
		public static void DeleteThemeMaster(long prmThemeId)
		{
			// Sends only theme_id; the outcome shows only in the log, unlike DeleteGroupMaster and
			// DeleteShopTheme, which return it.
			bool IsOK = false;
			string resJson = string.Empty;
			string prmJson = string.Empty;

			for (var cnt = 0; cnt < 5; cnt++)
			{
				prmJson = "[{\"json\":{\"theme_id\":\"" + prmThemeId.ToString() + "\"}}]";

				using (WebClient wc = GetWebClient())
				{
					wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
					try
					{
						resJson = wc.UploadString(Url + "table:m_theme/mode:delete/", "json=" + EncryptJsonString(prmJson));
					}
					catch (Exception ex)
					{
						resJson = ex.ToString();
						continue;
					}
				}

				if (resJson == "0")
				{
					IsOK = true;
					break;
				}
			}
			if (!IsOK)
			{
				Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + prmJson + "\r\nResponse:\r\n" + resJson);
			}
		}
		#endregion

		#region "店舗テーマ"

		/// <summary>
		/// 店舗テーマ取得
		/// </summary>
		/// <param name="prmShopId"></param>
		/// <returns></returns>
		public static List<ShopThemeEntity> SelectShopTheme(long prmShopId)
		{
			// Returns each valid t_shop_theme row the server gives for the shop_id sent; the rows
			// are not checked against the requested shop.
			bool IsOK = false;
			string resJson = string.Empty;
			string prmJson = string.Empty;
			List<ShopThemeEntity> retList = new List<ShopThemeEntity>();

			for (var cnt = 0; cnt < 5; cnt++)
			{
				prmJson = "[{\"json\":{\"shop_id\":\"" + prmShopId.ToString() + "\"}}]";

				using (WebClient wc = GetWebClient())
				{
					wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
					try
					{
						resJson = wc.UploadString(Url + "table:t_shop_theme/mode:select/", "json=" + EncryptJsonString(prmJson));
						resJson = DecryptJsonString(resJson);
					}
					catch (Exception ex)
					{
						resJson = ex.ToString();
						continue;
					}
				}
				if (resJson != string.Empty)
				{
					JavaScriptSerializer js = new JavaScriptSerializer();
					List<Dictionary<string, object>> llRes = js.Deserialize<List<Dictionary<string, object>>>(resJson);
					if (llRes.Count > 0)
					{
						foreach (Dictionary<string, object> dRecord in llRes)
						{
							// shop_id and theme_id must both parse as long for a row to be kept;
							// timerank_timer_exists is copied as text without checks.
							string workShopId = (string)dRecord["shop_id"];
							string workThemeID = (string)dRecord["theme_id"];
							string workTimeRankTimerExists = (string)dRecord["timerank_timer_exists"];
							string workRegistDate = (string)dRecord["regist_date"];
							string workUpdateDate = (string)dRecord["update_date"];
							StringBuilder sbAddErrorMsg = new StringBuilder();
							ShopThemeEntity resShopTheme = new ShopThemeEntity();
							if (!string.IsNullOrEmpty(workShopId))
							{
								long tworkShopId = 0;
								if (long.TryParse(workShopId, out tworkShopId))
								{
									resShopTheme.ShopID = tworkShopId;
								}
								else
								{
									sbAddErrorMsg.Append("shop_idエラー[" + workShopId + "]\r\n");
								}
							}
							else
							{
								sbAddErrorMsg.Append("shop_idが空です\r\n");
							}
							if (!string.IsNullOrEmpty(workThemeID))
							{
								long tworkThemeID = 0;
								if (long.TryParse(workThemeID, out tworkThemeID))
								{
									resShopTheme.ThemeID = tworkThemeID;
								}
								else
								{
									sbAddErrorMsg.Append("theme_idエラー[" + workThemeID + "]\r\n");
								}
							}
							else
							{
								sbAddErrorMsg.Append("theme_idが空です\r\n");
							}
							resShopTheme.TimeRankTimerExists = workTimeRankTimerExists;
							if (!string.IsNullOrEmpty(workRegistDate))
							{
								DateTime tworkRegistDate = CommonDefine.NullDate;
								if (DateTime.TryParse(workRegistDate, out tworkRegistDate))
								{
									resShopTheme.RegistDate = tworkRegistDate;
								}
								else
								{
									sbAddErrorMsg.Append("regist_dateエラー[" + workRegistDate + "]\r\n");
								}
							}
							if (!string.IsNullOrEmpty(workUpdateDate))
							{
								DateTime tworkUpdateDate = CommonDefine.NullDate;
								if (DateTime.TryParse(workUpdateDate, out tworkUpdateDate))
								{
									resShopTheme.UpdateDate = tworkUpdateDate;
								}
								else
								{
									sbAddErrorMsg.Append("update_dateエラー[" + workUpdateDate + "]\r\n");
								}
							}
							if (!string.IsNullOrEmpty(sbAddErrorMsg.ToString()))
							{
								// The skip log shows both ids as they arrived, because either one
								// may be the value that failed to parse.
								sbAddErrorMsg.Append("ShopID[" + workShopId + "]ThemeID[" + workThemeID + "]データをスキップします");
								Log.Output(Log.LogKindError, "データエラー", sbAddErrorMsg.ToString());
							}
							else
							{
								retList.Add(resShopTheme);
							}
						}
					}
					// A non-empty reply ends the retries even when it held no usable rows.
					IsOK = true;
					break;
				}
			}
			if (!IsOK)
			{
				Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + prmJson + "\r\nResponse:\r\n" + resJson);
			}

			return retList;
		}

		/// <summary>
		/// 店舗テーマ取得(テーマIDを指定)
		/// </summary>
		/// <param name="prmThemeId"></param>
		/// <returns></returns>
		public static List<ShopThemeEntity> SelectShopThemeByThemeId(long prmThemeId)
		{
			// Builds its request and maps rows the same way as SelectShopTheme but filters by
			// theme_id, so the list can hold rows for many shops.
			bool IsOK = false;
			string resJson = string.Empty;
			string prmJson = string.Empty;
			List<ShopThemeEntity> retList = new List<ShopThemeEntity>();

			for (var cnt = 0; cnt < 5; cnt++)
			{
				prmJson = "[{\"json\":{\"theme_id\":\"" + prmThemeId.ToString() + "\"}}]";

				using (WebClient wc = GetWebClient())
				{
					wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
					try
					{
						resJson = wc.UploadString(Url + "table:t_shop_theme/mode:select/", "json=" + EncryptJsonString(prmJson));
						resJson = DecryptJsonString(resJson);
					}
					catch (Exception ex)
					{
						resJson = ex.ToString();
						continue;
					}
				}
				if (resJson != string.Empty)
				{
					JavaScriptSerializer js = new JavaScriptSerializer();
					List<Dictionary<string, object>> llRes = js.Deserialize<List<Dictionary<string, object>>>(resJson);
					if (llRes.Count > 0)
					{
						foreach (Dictionary<string, object> dRecord in llRes)
						{
							string workShopId = (string)dRecord["shop_id"];
							string workThemeID = (string)dRecord["theme_id"];
							string workTimeRankTimerExists = (string)dRecord["timerank_timer_exists"];
							string workRegistDate = (string)dRecord["regist_date"];
							string workUpdateDate = (string)dRecord["update_date"];
							StringBuilder sbAddErrorMsg = new StringBuilder();
							ShopThemeEntity resShopTheme = new ShopThemeEntity();
							if (!string.IsNullOrEmpty(workShopId))
							{
								long tworkShopId = 0;
								if (long.TryParse(workShopId, out tworkShopId))
								{
									resShopTheme.ShopID = tworkShopId;
								}
								else
								{
									sbAddErrorMsg.Append("shop_idエラー[" + workShopId + "]\r\n");
								}
							}
							else
							{
								sbAddErrorMsg.Append("shop_idが空です\r\n");
							}
							if (!string.IsNullOrEmpty(workThemeID))
							{
								long tworkThemeID = 0;
								if (long.TryParse(workThemeID, out tworkThemeID))
								{
									resShopTheme.ThemeID = tworkThemeID;
								}
								else
								{
									sbAddErrorMsg.Append("theme_idエラー[" + workThemeID + "]\r\n");
								}
							}
							else
							{
								sbAddErrorMsg.Append("theme_idが空です\r\n");
							}
							resShopTheme.TimeRankTimerExists = workTimeRankTimerExists;
							if (!string.IsNullOrEmpty(workRegistDate))
							{
								DateTime tworkRegistDate = CommonDefine.NullDate;
								if (DateTime.TryParse(workRegistDate, out tworkRegistDate))
								{
									resShopTheme.RegistDate = tworkRegistDate;
								}
								else
								{
									sbAddErrorMsg.Append("regist_dateエラー[" + workRegistDate + "]\r\n");
								}
							}
							if (!string.IsNullOrEmpty(workUpdateDate))
							{
								DateTime tworkUpdateDate = CommonDefine.NullDate;
								if (DateTime.TryParse(workUpdateDate, out tworkUpdateDate))
								{
									resShopTheme.UpdateDate = tworkUpdateDate;
								}
								else
								{
									sbAddErrorMsg.Append("update_dateエラー[" + workUpdateDate + "]\r\n");
								}
							}
							if (!string.IsNullOrEmpty(sbAddErrorMsg.ToString()))
							{
								sbAddErrorMsg.Append("ShopID[" + workShopId + "]ThemeID[" + workThemeID + "]データをスキップします");
								Log.Output(Log.LogKindError, "データエラー", sbAddErrorMsg.ToString());
							}
							else
							{
								retList.Add(resShopTheme);
							}
						}
					}
					IsOK = true;
					break;
				}
			}
			if (!IsOK)
			{
				Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + prmJson + "\r\nResponse:\r\n" + resJson);
			}

			return retList;
		}

		/// <summary>
		/// 店舗テーマ取得
		/// </summary>
		/// <param name="prmShopId"></param>
		/// <param name="prmThemeId"></param>
		/// <returns></returns>
		public static List<ShopThemeEntity> SelectShopTheme(long prmShopId, long prmThemeId)
		{
			// Sends both ids, e.g. shop 7 and theme 120 give
			// [{"json":{"shop_id":"7","theme_id":"120"}}], and maps every valid row of the reply
			// into the returned list.
			bool IsOK = false;
			string resJson = string.Empty;
			string prmJson = string.Empty;
			List<ShopThemeEntity> retList = new List<ShopThemeEntity>();

			for (var cnt = 0; cnt < 5; cnt++)
			{
				prmJson = "[{\"json\":{\"shop_id\":\"" + prmShopId.ToString() + "\",\"theme_id\":\"" + prmThemeId.ToString() + "\"}}]";

				using (WebClient wc = GetWebClient())
				{
					wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
					try
					{
						resJson = wc.UploadString(Url + "table:t_shop_theme/mode:select/", "json=" + EncryptJsonString(prmJson));
						resJson = DecryptJsonString(resJson);
					}
					catch (Exception ex)
					{
						resJson = ex.ToString();
						continue;
					}
				}
				if (resJson != string.Empty)
				{
					JavaScriptSerializer js = new JavaScriptSerializer();
					List<Dictionary<string, object>> llRes = js.Deserialize<List<Dictionary<string, object>>>(resJson);
					if (llRes.Count > 0)
					{
						foreach (Dictionary<string, object> dRecord in llRes)
						{
							string workShopId = (string)dRecord["shop_id"];
							string workThemeID = (string)dRecord["theme_id"];
							string workTimeRankTimerExists = (string)dRecord["timerank_timer_exists"];
							string workRegistDate = (string)dRecord["regist_date"];
							string workUpdateDate = (string)dRecord["update_date"];
							StringBuilder sbAddErrorMsg = new StringBuilder();
							ShopThemeEntity resShopTheme = new ShopThemeEntity();
							if (!string.IsNullOrEmpty(workShopId))
							{
								long tworkShopId = 0;
								if (long.TryParse(workShopId, out tworkShopId))
								{
									resShopTheme.ShopID = tworkShopId;
								}
								else
								{
									sbAddErrorMsg.Append("shop_idエラー[" + workShopId + "]\r\n");
								}
							}
							else
							{
								sbAddErrorMsg.Append("shop_idが空です\r\n");
							}
							if (!string.IsNullOrEmpty(workThemeID))
							{
								long tworkThemeID = 0;
								if (long.TryParse(workThemeID, out tworkThemeID))
								{
									resShopTheme.ThemeID = tworkThemeID;
								}
								else
								{
									sbAddErrorMsg.Append("theme_idエラー[" + workThemeID + "]\r\n");
								}
							}
							else
							{
								sbAddErrorMsg.Append("theme_idが空です\r\n");
							}
							resShopTheme.TimeRankTimerExists = workTimeRankTimerExists;
							if (!string.IsNullOrEmpty(workRegistDate))
							{
								DateTime tworkRegistDate = CommonDefine.NullDate;
								if (DateTime.TryParse(workRegistDate, out tworkRegistDate))
								{
									resShopTheme.RegistDate = tworkRegistDate;
								}
								else
								{
									sbAddErrorMsg.Append("regist_dateエラー[" + workRegistDate + "]\r\n");
								}
							}
							if (!string.IsNullOrEmpty(workUpdateDate))
							{
								DateTime tworkUpdateDate = CommonDefine.NullDate;
								if (DateTime.TryParse(workUpdateDate, out tworkUpdateDate))
								{
									resShopTheme.UpdateDate = tworkUpdateDate;
								}
								else
								{
									sbAddErrorMsg.Append("update_dateエラー[" + workUpdateDate + "]\r\n");
								}
							}
							if (!string.IsNullOrEmpty(sbAddErrorMsg.ToString()))
							{
								sbAddErrorMsg.Append("ShopID[" + workShopId + "]ThemeID[" + workThemeID + "]データをスキップします");
								Log.Output(Log.LogKindError, "データエラー", sbAddErrorMsg.ToString());
							}
							else
							{
								retList.Add(resShopTheme);
							}
						}
					}
					IsOK = true;
					break;
				}
			}
			if (!IsOK)
			{
				Log.Output(Log.LogKindError, "取得失敗", "json:\r\n" + prmJson + "\r\nResponse:\r\n" + resJson);
			}

			return retList;
		}
		/// <summary>
		/// 店舗テーマ更新
		/// </summary>
		/// <param name="prmShopTheme"></param>
		public static void UpdateShopTheme(ShopThemeEntity prmShopTheme)
		{
			// Failure shows only in the log, since the method returns nothing; the entity is
			// serialized again on each attempt before posting.
			bool IsOK = false;
			string resJson = string.Empty;
			string prmJson = string.Empty;

			for (var cnt = 0; cnt < 5; cnt++)
			{
				var serializer = new DataContractJsonSerializer(typeof(ShopThemeEntity));
				using (var ms = new MemoryStream())
				{
					serializer.WriteObject(ms, prmShopTheme);
					prmJson = Encoding.UTF8.GetString(ms.ToArray());
				}
				prmJson = ConvertDateFormat(prmJson);

				// The request carries a key object built from the entity's own ShopID and ThemeID
				// next to the serialized entity, e.g. 7 and 120 give
				// [{"key":{"shop_id":"7","theme_id":"120"},"json":{...}}], so both ids must be set
				// before the call.
				prmJson = "[{\"key\":{\"shop_id\":\"" + prmShopTheme.ShopID.ToString() + "\",\"theme_id\":\"" + prmShopTheme.ThemeID.ToString() + "\"},\"json\":" + prmJson + "}]";

				using (WebClient wc = GetWebClient())
				{
					wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
					try
					{
						resJson = wc.UploadString(Url + "table:t_shop_theme/mode:update/", "json=" + EncryptJsonString(prmJson));
					}
					catch (Exception ex)
					{
						resJson = ex.ToString();
						continue;
					}
				}

				// A reply other than the raw "0" leads to another attempt, so the update may be
				// posted up to five times.
				if (resJson == "0")
				{
					IsOK = true;
					break;
				}
			}
			if (!IsOK)
			{
				Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + prmJson + "\r\nResponse:\r\n" + resJson);
			}
		}
		/// <summary>
		/// 店舗テーマ挿入
		/// </summary>
		/// <param name="prmShopTheme"></param>
		public static void InsertShopTheme(ShopThemeEntity prmShopTheme)
		{
			// Uses the same key-and-json request as UpdateShopTheme but posts to mode:insert, with
			// the same rule that only a raw "0" reply counts as success.
			bool IsOK = false;
			string resJson = string.Empty;
			string prmJson = string.Empty;

			for (var cnt = 0; cnt < 5; cnt++)
			{
				var serializer = new DataContractJsonSerializer(typeof(ShopThemeEntity));
				using (var ms = new MemoryStream())
				{
					serializer.WriteObject(ms, prmShopTheme);
					prmJson = Encoding.UTF8.GetString(ms.ToArray());
				}
				prmJson = ConvertDateFormat(prmJson);

				prmJson = "[{\"key\":{\"shop_id\":\"" + prmShopTheme.ShopID.ToString() + "\",\"theme_id\":\"" + prmShopTheme.ThemeID.ToString() + "\"},\"json\":" + prmJson + "}]";

				using (WebClient wc = GetWebClient())
				{
					wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
					try
					{
						resJson = wc.UploadString(Url + "table:t_shop_theme/mode:insert/", "json=" + EncryptJsonString(prmJson));
					}
					catch (Exception ex)
					{
						resJson = ex.ToString();
						continue;
					}
				}

				if (resJson == "0")
				{
					IsOK = true;
					break;
				}
			}
			if (!IsOK)
			{
				Log.Output(Log.LogKindError, "更新失敗", "json:\r\n" + prmJson + "\r\nResponse:\r\n" + resJson);
			}
		}
		/// <summary>
		/// 店舗テーマ削除
		/// </summary>
		/// <param name="prmShopId"></param>
		/// <param name="prmThemeId"></param>
		public static bool DeleteShopTheme(long prmShopId, long prmThemeId)
		{
			// Identifies the row by shop_id and theme_id and returns true only when a post got
			// back "0"; false means five attempts threw or received another reply, and the details
			// are in the log.
			bool IsOK = false;
			string resJson = string.Empty;
			string prmJson = string.Empty;

			for (var cnt = 0; cnt < 5; cnt++)
			{
				prmJson = "[{\"json\":{\"shop_id\":\"" + prmShopId.ToString() + "\",\"theme_id\":\"" + prmThemeId.ToString() + "\"}}]";

				using (WebClient wc = GetWebClient())
				{
					wc.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
					try
					{
						resJson = wc.UploadString(Url + "table:t_shop_theme/mode:delete/", "json=" + EncryptJsonString(prmJson));
					}
					catch (Exception ex)
					{
						resJson = ex.ToString();
						continue;
					}
				}
				if (resJson == "0")
				{
					IsOK = true;
					break;
				}
			}
			if (!IsOK)
			{
				Log.Output(Log.LogKindError, "削除失敗", "json:\r\n" + prmJson + "\r\nResponse:\r\n" + resJson);
			}

			return IsOK;
		}
		#endregion
	}
}

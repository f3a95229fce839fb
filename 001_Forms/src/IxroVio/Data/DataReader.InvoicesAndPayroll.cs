/*
 * Sends invoice, invoice-parameter, PayPal, payroll, user, company and invoice-picture requests to
 * the back end and turns the JSON replies into local objects. Each method builds a MultiPostSend
 * form whose "action" field picks the server operation, awaits the reply from DefaultData's URI or
 * SURI, and parses it with JObject. Most methods then copy the outcome into shared caches on
 * DefaultData.Instance or SessionInfo.Instance, but only after the reply has parsed. Nearly every
 * method catches all exceptions and returns a default value (an empty list, a new object, false or
 * 0), so callers cannot tell a network or parse failure from an empty result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using IxroVio.Connection;
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IxroVio.Data.PAYROLL;
using IxroVio.EvenManager;
using IxroVio.Data.SLACK;

namespace IxroVio.Data
{
	public partial class DataReader
	{
		/// <summary>
		/// Posts every invoice field plus the line items as one JSON string, and tags the request
		/// with the session user as both user_id and act_user. Dates go as "yyyy-MM-dd" text. upay
		/// is sent as pay_user. inv_id is read from result.data before the status check, so it is
		/// filled even when result.st is false. Statements are collected only when st is true and
		/// "staitments" is a JSON array; otherwise the list stays empty. On any exception the
		/// method returns respx as filled up to that point, and staitments may then be unset.
		/// </summary>
		public static async Task<WHStaitmentResp> SaveInvoice(WHInvoice inv, int upay = 0, bool n = false)
		{
			var respx = new WHStaitmentResp();

			try
			{
				var stList = new List<WHStaitment>();
                    MultiPostSend msx = new MultiPostSend();
				msx.AddParam("action", "save_invoice", MultiParamType.Field);
				msx.AddParam("id", inv.id.ToString(), MultiParamType.Field);
				msx.AddParam("envelope_id", inv.envelope_id.ToString(), MultiParamType.Field);
				msx.AddParam("company_id", inv.company_id.ToString(), MultiParamType.Field);
				msx.AddParam("inv_no", inv.inv_no.ToString(), MultiParamType.Field);
				msx.AddParam("ro_num", inv.ro_num.ToString(), MultiParamType.Field);
				msx.AddParam("date_invoice", inv.date_invoice.ToString("yyyy-MM-dd"), MultiParamType.Field);
				msx.AddParam("date_shipped", inv.date_shipped.ToString("yyyy-MM-dd"), MultiParamType.Field);
				msx.AddParam("parts", inv.parts.ToString(), MultiParamType.Field);
				msx.AddParam("freight", inv.freight.ToString(), MultiParamType.Field);
				msx.AddParam("tax", inv.tax.ToString(), MultiParamType.Field);
				msx.AddParam("restock", inv.restock.ToString(), MultiParamType.Field);
				msx.AddParam("total", inv.total.ToString(), MultiParamType.Field);
				msx.AddParam("vendor_id", inv.vendor_id.ToString(), MultiParamType.Field);
				msx.AddParam("type", inv.type.ToString(), MultiParamType.Field);
				msx.AddParam("f_status", inv.f_status.ToString(), MultiParamType.Field);
				msx.AddParam("is_fixed", inv.is_fixed.ToString(), MultiParamType.Field);
				msx.AddParam("who_pay", inv.who_pay.ToString(), MultiParamType.Field);
				msx.AddParam("pay_user", upay.ToString(), MultiParamType.Field);

				msx.AddParam("items", JsonConvert.SerializeObject(inv.Items), MultiParamType.Field);
				msx.AddParam("user_id", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);
				msx.AddParam("act_user", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);
				string answerx = await msx.GetResp(DefaultData._instance.URI + "/");
				JObject jsonx = JObject.Parse(answerx);

				// Value<int> throws if result.data is missing or not numeric, which sends control
				// to the catch with inv_id not set.
				respx.inv_id = jsonx["result"]["data"].Value<int>();

				if (JSONHelper.GetBool(jsonx["result"]["st"]) && jsonx["result"]["staitments"] != null && jsonx["result"]["staitments"] is JArray)
				{
					foreach (var ds in jsonx["result"]["staitments"])
					{
						var pp = new WHStaitment(ds);
						stList.Add(pp);
					}
				}

				respx.staitments = stList;
			}
			catch (Exception ex)
			{
			}

			return respx;
		}

		/// <summary>
		/// Returns true once the reply parses and result.res can be read as a bool; the value of
		/// res is not used in the outcome. Returns false only when sending, parsing or reading res
		/// throws.
		/// </summary>
		public static async Task<bool> SetVendorParam(DataInfo.SubletVendorParam param)
		{
			try
			{
				MultiPostSend msx = new MultiPostSend();
				msx.AddParam("action", "set_vendor_param", MultiParamType.Field);
				msx.AddParam("vendor_id", param.vendor_id.ToString(), MultiParamType.Field);
				msx.AddParam("param", param.param.ToString(), MultiParamType.Field);
				msx.AddParam("value", param.value.ToString(), MultiParamType.Field);
				string answerx = await msx.GetResp(DefaultData._instance.URI + "/");
				JObject jsonx = JObject.Parse(answerx);
				bool resp = jsonx["result"]["res"].Value<bool>();
				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// Sends the whole list as one JSON field for a single invoice. Each entry goes into the
		/// local cache only after the reply parses and result.res is readable, so a failed request
		/// leaves the cache untouched. An exception from SetInvParam partway through the loop also
		/// returns false, with earlier entries already cached.
		/// </summary>
		public static async Task<bool> SetInvoiceParamList(List<WHInvoiceParam> param, long inv_id)
		{
			try
			{
				MultiPostSend msx = new MultiPostSend();
				msx.AddParam("action", "set_invoice_param_list", MultiParamType.Field);

				msx.AddParam("list", JsonConvert.SerializeObject(param), MultiParamType.Field);
				msx.AddParam("invoice_id", inv_id.ToString(), MultiParamType.Field);
				msx.AddParam("user_id", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);

				string answerx = await msx.GetResp(DefaultData._instance.URI + "/");
				JObject jsonx = JObject.Parse(answerx);
				bool resp = jsonx["result"]["res"].Value<bool>();
				foreach (var p in param)
				{
					DefaultData.Instance.SetInvParam(p);
				}
				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// Mirrors SetInvoiceParam with the delete action. env_id defaults to 0 and is then sent as
		/// "0". The cached parameter is removed only after the server reply parses.
		/// </summary>
		public static async Task<bool> DelInvoiceParam(WHInvoiceParam param, long env_id = 0)
		{
			try
			{
				MultiPostSend msx = new MultiPostSend();
				msx.AddParam("action", "del_invoice_param", MultiParamType.Field);
				msx.AddParam("invoice_id", param.invoice_id.ToString(), MultiParamType.Field);
				msx.AddParam("param", param.param.ToString(), MultiParamType.Field);
				msx.AddParam("value", param.value.ToString(), MultiParamType.Field);
				msx.AddParam("user_id", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);
				msx.AddParam("envelope_id", env_id.ToString(), MultiParamType.Field);
				string answerx = await msx.GetResp(DefaultData._instance.URI + "/");
				JObject jsonx = JObject.Parse(answerx);
				bool resp = jsonx["result"]["res"].Value<bool>();
				DefaultData.Instance.DelInvParam(param);
				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// from and to go to the server as given, without date formatting. is_range is sent through
		/// bool.ToString, so the field reads "True" or "False" with a capital letter. The result
		/// token is serialized back to text and deserialized as a list of PayPalData. On failure
		/// the method returns the empty list it started with.
		/// </summary>
		public static async Task<List<PayPalData>> GetPayPalPayments(string from, string to, bool is_range = true)
		{
			var p = new List<PayPalData>(); 
			try
			{

				MultiPostSend msx = new MultiPostSend();

				msx.AddParam("action", "get_paypal_payments", MultiParamType.Field);
				msx.AddParam("is_range", is_range.ToString(), MultiParamType.Field);
				msx.AddParam("fdate", from.ToString(), MultiParamType.Field);
				msx.AddParam("tdate", to.ToString(), MultiParamType.Field);

				string answerx = await msx.GetResp(DefaultData._instance.URI + "/");
				JObject jsonx = JObject.Parse(answerx);
			   
				// If result is missing or null the round trip gives null, and that null is
				// returned to the caller.
				p = JsonConvert.DeserializeObject<List<PayPalData>>(JsonConvert.SerializeObject(jsonx["result"]));
				
				return p;

			}
			catch (Exception ex)
			{
				return p;
			}
		}

		/// <summary>
		/// Sends one invoice parameter together with the session user and an optional envelope id
		/// (default 0), then writes the same parameter into DefaultData's cache. The cache is
		/// updated only when the reply parsed and had result.res.
		/// </summary>
		public static async Task<bool> SetInvoiceParam(WHInvoiceParam param, long env_id = 0)
		{
			try
			{
				MultiPostSend msx = new MultiPostSend();
				msx.AddParam("action", "set_invoice_param", MultiParamType.Field);
				msx.AddParam("invoice_id", param.invoice_id.ToString(), MultiParamType.Field);
				msx.AddParam("param", param.param.ToString(), MultiParamType.Field);
				msx.AddParam("value", param.value.ToString(), MultiParamType.Field);
				msx.AddParam("user_id", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);
				msx.AddParam("envelope_id", env_id.ToString(), MultiParamType.Field);
				string answerx = await msx.GetResp(DefaultData._instance.URI + "/");
				JObject jsonx = JObject.Parse(answerx);
				bool resp = jsonx["result"]["res"].Value<bool>();
				DefaultData.Instance.SetInvParam(param);
				return true;
			}
			catch (Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// Loads every invoice and replaces DefaultData.Instance.whInvoices with the new list. On
		/// an exception the cache keeps its old value and the partly filled list is returned.
		/// </summary>
		public static async Task<List<WHInvoice>> ReadAllInvoices()
		{
			var det = new List<WHInvoice>();
			try
			{
                    MultiPostSend ms = new MultiPostSend();
				ms.AddParam("action", "get_all_invoices", MultiParamType.Field);
				string answer = await ms.GetResp(DefaultData._instance.URI + "/");
				JObject json = JObject.Parse(answer);
				foreach (var d in json["result"]["data"])
				{
					var dx = new WHInvoice(d);
					// Clamps dates earlier than 50 years before today to that bound. For example,
					// an unset DateTime (year 1) becomes today minus 50 years, which keeps the
					// date in a range that date pickers and filters can show.
					if(dx.date_invoice < DateTime.Today.AddYears(-50))
					   dx.date_invoice = DateTime.Today.AddYears(-50);

					if (dx.date_shipped < DateTime.Today.AddYears(-50))
						dx.date_shipped = DateTime.Today.AddYears(-50);

					det.Add(dx);
				}
				DefaultData.Instance.whInvoices = det;
				return det;
			}
			catch (Exception ex)
			{
				return det;
			}
		}
		/// <summary>
		/// Each element of result.data replaces det, so with several entries the last one wins.
		/// With an empty array, or on any error, the result is a blank WHInvoice from the
		/// parameterless constructor.
		/// </summary>
		public static async Task<WHInvoice> ReadOneInvoice(long id)
		{
			WHInvoice det = new WHInvoice();
			try
			{
                    MultiPostSend ms = new MultiPostSend();
				ms.AddParam("action", "get_invoice", MultiParamType.Field);
				ms.AddParam("id", id.ToString(), MultiParamType.Field);
				string answer = await ms.GetResp(DefaultData._instance.URI + "/");
				JObject json = JObject.Parse(answer);
				foreach (var d in json["result"]["data"])
				{
					var dx = new WHInvoice(d);
					det = dx;
				}
				return det;
			}
			catch (Exception ex)
			{
				return det;
			}
		}

		/// <summary>
		/// Same action as the overload without arguments, but adds by_dates and a start and end
		/// sent as Unix time from DateHelper. The same 50-year clamp is applied. Like the other
		/// overload, it overwrites the whole whInvoices cache, here with only the invoices in the
		/// date range.
		/// </summary>
		public static async Task<List<WHInvoice>> ReadAllInvoices(DateTime dts, DateTime dte)
		{
			var det = new List<WHInvoice>();
			try
			{
                    MultiPostSend ms = new MultiPostSend();
				ms.AddParam("action", "get_all_invoices", MultiParamType.Field);
				ms.AddParam("by_dates", "true", MultiParamType.Field);
				ms.AddParam("sdate", IxroVio.Helpers.DateHelper.GetUnixTime(dts).ToString(), MultiParamType.Field);
				ms.AddParam("edate", IxroVio.Helpers.DateHelper.GetUnixTime(dte).ToString(), MultiParamType.Field);

				string answer = await ms.GetResp(DefaultData._instance.URI + "/");
				JObject json = JObject.Parse(answer);
				foreach (var d in json["result"]["data"])
				{
					var dx = new WHInvoice(d);
					if (dx.date_invoice < DateTime.Today.AddYears(-50))
						dx.date_invoice = DateTime.Today.AddYears(-50);

					if (dx.date_shipped < DateTime.Today.AddYears(-50))
						dx.date_shipped = DateTime.Today.AddYears(-50);
					det.Add(dx);
				}
				DefaultData.Instance.whInvoices = det;
				return det;
			}
			catch (Exception ex)
			{
				return det;
			}
		}

		/// <summary>
		/// Unlike most calls here, it posts to SURI, sends dates as "yyyy-MM-dd" text instead of
		/// Unix time, and reads the top-level "data" key, not "result". Errors are logged through
		/// Logger.LightSave and an empty list is returned.
		/// </summary>
		public static async Task<List<PayRoll>> GetPayRoll(DateTime selectedDate1, DateTime selectedDate2)
		{
			var list = new List<PayRoll>();
			try
			{
				MultiPostSend msx = new MultiPostSend();
				msx.AddParam("action", "get_payrolls", MultiParamType.Field);
				msx.AddParam("company_id", SessionInfo.Instance.company_id.ToString(), MultiParamType.Field);
				msx.AddParam("sdate", selectedDate1.ToString("yyyy-MM-dd"), MultiParamType.Field);
				msx.AddParam("edate", selectedDate2.ToString("yyyy-MM-dd"), MultiParamType.Field);
				string answerx = await msx.GetResp(DefaultData._instance.SURI);
				JObject jsonx = JObject.Parse(answerx);
				list = JSONHelper.GetPayRolls(jsonx["data"]);
			}
			catch (Exception ex)
			{
				Logger.LightSave(ex);
			}
			return list;
		}

		/// <summary>
		/// Asks the server for a zipped, file-style reply (zip_resp, like_file) for the session
		/// company, with not_all set to "true". The bytes are decompressed, decoded as UTF-8 and
		/// parsed. The items are merged into the cache through UpdatePayrolls rather than replacing
		/// it.
		/// </summary>
		public static async Task<List<PayRollItem>> GetPayRollItems(DateTime selectedDate1, DateTime selectedDate2)
		{
			var list = new List<PayRollItem>();
			try
			{
				MultiPostSend msx = new MultiPostSend();
				msx.AddParam("action", "get_payroll_items", MultiParamType.Field);
				msx.AddParam("company_id", SessionInfo.Instance.company_id.ToString(), MultiParamType.Field);
				msx.AddParam("sdate", IxroVio.Helpers.DateHelper.GetUnixTime(selectedDate1).ToString(), MultiParamType.Field);
				msx.AddParam("edate", IxroVio.Helpers.DateHelper.GetUnixTime(selectedDate2).ToString(), MultiParamType.Field);
				msx.AddParam("not_all", "true", MultiParamType.Field);
				msx.AddParam("parse_old", "true", MultiParamType.Field);
				msx.AddParam("like_file", "true", MultiParamType.Field);
				msx.AddParam("zip_resp", "true", MultiParamType.Field);
				var respb = await msx.GetFile(DefaultData._instance.URI + "/", false, 180000);
				byte[] result = ZipHelper.Decompress(respb);
				var answerx = System.Text.Encoding.UTF8.GetString(result);
				var jsonx =  JObject.Parse(answerx);
				list = JSONHelper.GetPayRollItemDCs(jsonx["data"]);
				DefaultData.Instance.UpdatePayrolls(list);
				jsonx = null;
			}
			catch (Exception ex)
			{
				Logger.LightSave(ex);
			}
			return list;
		}

		/// <summary>
		/// Declared async void, so callers cannot await it or see when it finishes, and the
		/// try/catch is the only place its exceptions are handled. It loads payroll items for the
		/// last three months up to now with not_all set to "false" and replaces payroll_items
		/// outright. Messages and rule templates are loaded only after that. DFRViewUpdate is
		/// raised last, so listeners see the new payroll and message data. The console line reports
		/// the item count and the elapsed seconds.
		/// </summary>
		public static async void GetAllPayRollItems()
		{
			var list = new List<PayRollItem>();
			var st = DateTime.Now;
			try
			{
				MultiPostSend msx = new MultiPostSend();
				msx.AddParam("action", "get_payroll_items", MultiParamType.Field);
				msx.AddParam("company_id", SessionInfo.Instance.company_id.ToString(), MultiParamType.Field);
				msx.AddParam("sdate", IxroVio.Helpers.DateHelper.GetUnixTime(DateTime.Now.AddMonths(-3)).ToString(), MultiParamType.Field);
				msx.AddParam("edate", IxroVio.Helpers.DateHelper.GetUnixTime(DateTime.Now).ToString(), MultiParamType.Field);
				msx.AddParam("not_all", "false", MultiParamType.Field);
				msx.AddParam("parse_old", "true", MultiParamType.Field);
				msx.AddParam("like_file", "true", MultiParamType.Field);
				msx.AddParam("zip_resp", "true", MultiParamType.Field);
				// GetFile returns raw bytes, not text, because the reply is compressed; Decompress
				// must run before UTF-8 decoding, or the parse fails.
				var respb = await msx.GetFile(DefaultData._instance.URI + "/", false, 180000);
				byte[] result = ZipHelper.Decompress(respb);
				var answerx = System.Text.Encoding.UTF8.GetString(result);
				var jsonx = JObject.Parse(answerx);
				list = JSONHelper.GetPayRollItemDCs(jsonx["data"]);
				DefaultData.Instance.payroll_items = list;
				var msgs = await ReadMessages(true);
				await DefaultData.Instance.AddEstMessages(msgs);
				GetEstLineRuleTpls();
				jsonx = null;
				WFEventManager.Event(null, IxroVio.EvenManager.Events.DFRViewUpdate, null);
				Console.WriteLine("Load All payrolls complete " + list.Count + " " + (DateTime.Now - st).TotalSeconds.ToString("F2") );
			}
			catch (Exception ex)
			{
				Logger.LightSave(ex);
			}
		}
		/// <summary>
		/// Posts to SURI, and result itself is the boolean outcome. An optional msg is passed to
		/// ParseMsgErr, which can show a dialog before the result returns. Any exception, including
		/// a missing or non-boolean result, gives false.
		/// </summary>
		public static async Task<bool> SetEcdToMitchell(DateTime d, long envelope_id)
		{
			try
			{
				MultiPostSend msx = new MultiPostSend();
				msx.AddParam("action", "set_ecd_mitchell", MultiParamType.Field);
				msx.AddParam("date", d.ToString("yyyy-MM-dd"), MultiParamType.Field);
				msx.AddParam("envelope_id", envelope_id.ToString(), MultiParamType.Field);
				string answerx = await msx.GetResp(DefaultData._instance.SURI);
				JObject jsonx = JObject.Parse(answerx);
				bool resp = jsonx["result"].Value<bool>();
			   
				var emsg = ((jsonx["msg"] != null) ? jsonx["msg"].Value<string>() : "");
				ParseMsgErr(emsg);
				return resp;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Does nothing on a null or empty message. Only a message containing the tag "[0811]" is
		/// acted on: it shows the already-saved notice. Other messages are ignored.
		/// </summary>
		private static void ParseMsgErr(string msg)
		{
			if (string.IsNullOrEmpty(msg))
				return;

			if(msg.Contains("[0811]"))
			{
				Forms.Controls.WMessageBox.Show("ECD already saved in mitchell repair center", true, false, true);
			}

		}

		/// <summary>
		/// The items are sent as one JSON array. res becomes true as soon as the reply parses as a
		/// JSON object; the reply's content is not checked. Errors are logged and give false.
		/// </summary>
		public static async Task<bool> SavePaymentItemList(List<PayRollItem> items)
		{
			bool res = false;
			try
			{
				MultiPostSend msx = new MultiPostSend();
				msx.AddParam("action", "save_pay_roll_item_list", MultiParamType.Field);
				msx.AddParam("items", JsonConvert.SerializeObject(items), MultiParamType.Field);
				string answerx = await msx.GetResp(DefaultData._instance.URI);
				JObject jsonx = JObject.Parse(answerx);
				res = true;
			}
			catch (Exception ex)
			{
				Logger.LightSave(ex);
			}
			return res;
		}

		/// <summary>
		/// Sends one payroll item, with its date as Unix time and Details as JSON. On success the
		/// item's id is overwritten with the server's data.id and the item is added to the local
		/// cache.
		/// </summary>
		public static async Task<int> SavePayRollItem(PayRollItem item)
		{
			int id = 0;
			try
			{
				MultiPostSend msx = new MultiPostSend();
				msx.AddParam("action", "save_pay_roll_item", MultiParamType.Field);
				msx.AddParam("id", item.id.ToString(), MultiParamType.Field);
				msx.AddParam("envelope_id", item.envelope_id.ToString(), MultiParamType.Field);
				msx.AddParam("company_id", SessionInfo.Instance.company_id.ToString(), MultiParamType.Field);
				msx.AddParam("act_user", SessionInfo.Instance.user_id.ToString(), MultiParamType.Field);
				msx.AddParam("employee", item.employee, MultiParamType.Field);
				msx.AddParam("date", IxroVio.Helpers.DateHelper.GetUnixTime(item.date).ToString(), MultiParamType.Field);
				msx.AddParam("status", item.status.ToString(), MultiParamType.Field);
				msx.AddParam("comment", item.comment.ToString(), MultiParamType.Field);
				msx.AddParam("db_reference", item.db_reference.ToString(), MultiParamType.Field);
				msx.AddParam("amnt", item.amnt.ToString(), MultiParamType.Field);
				msx.AddParam("rate", item.rate.ToString(), MultiParamType.Field);
				msx.AddParam("hours", item.hours.ToString(), MultiParamType.Field);
				msx.AddParam("user_id", item.user_id.ToString(), MultiParamType.Field);
				msx.AddParam("type", item.type.ToString(), MultiParamType.Field);
				msx.AddParam("is_fixed", item.is_fixed.ToString(), MultiParamType.Field);
				msx.AddParam("labor_type", item.labor_type, MultiParamType.Field);
				msx.AddParam("Details", JsonConvert.SerializeObject(item.Details), MultiParamType.Field);
				string answerx = await msx.GetResp(DefaultData._instance.URI);
				JObject jsonx = JObject.Parse(answerx);
				int newId;
				// If data.id is not an integer string, TryParse leaves newId at 0, so the item is
				// cached with id 0 and 0 is returned, the same value as a failed request.
				int.TryParse(jsonx["data"]["id"].Value<string>(), out newId);
				item.id = newId;
				DefaultData.Instance.AddPayRollItem(item);
				return newId;
			}
			catch
			{
				return id;
			}
		}

		/// <summary>
		/// Always returns true, even when the request throws. The local user parameter cache is
		/// updated only when GetResp completes without an exception, and the reply is not
		/// inspected.
		/// </summary>
		public static async Task<bool> SetUserParam(UsersParam p)
		{
			try
			{
				MultiPostSend msx = new MultiPostSend();
				msx.AddParam("action", "set_user_param", MultiParamType.Field);
				msx.AddParam("user_id", p.user_id.ToString(), MultiParamType.Field);
				msx.AddParam("param", p.param.ToString(), MultiParamType.Field);
				msx.AddParam("value", p.value.ToString(), MultiParamType.Field);
				await msx.GetResp(DefaultData._instance.URI);
				DefaultData.Instance.SetUserParams(p);
			}
			catch (Exception ex)
			{
				Logger.LightSave(ex);
			}
			return true;
		}

		/// <summary>
		/// Like SetUserParam: always true, and the company parameter is added to the session only
		/// after the request completes without throwing.
		/// </summary>
		public static async Task<bool> SetCompanyParam(string name, string value)
		{
			try
			{
				MultiPostSend msx = new MultiPostSend();
				msx.AddParam("action", "set_company_param", MultiParamType.Field);
				msx.AddParam("param_name", name, MultiParamType.Field);
				msx.AddParam("param_value", value, MultiParamType.Field);
				await msx.GetResp(DefaultData._instance.URI);
				SessionInfo.Instance.AddCompanyParam(name, value);
			}
			catch (Exception ex)
			{
				Logger.LightSave(ex);
			}
			return true;
		}

		/// <summary>
		/// Pulls the Slack token, channel and template settings from the session's company
		/// parameters and passes them to SlackHandler.INS. It must run after those parameters are
		/// loaded, which is why ReadCompanyParams calls it last.
		/// </summary>
		private static void SetSlackHandler()
		{
			string token;
			SessionInfo.Instance.GetCompanyParams("slack_token", out token);
			string channel;
			SessionInfo.Instance.GetCompanyParams("slack_channel", out channel);
			string tpls;
			SessionInfo.Instance.GetCompanyParams("slack_tpls", out tpls);
			SlackHandler.INS.SetConf(token, channel, SlackHandler.INS.ParseTplSetting(tpls));
		}

		/// <summary>
		/// Adds each param_name/param_value pair to the session, then parses company info and EMS
		/// folders, and configures Slack last. A failure at any step logs, returns false and skips
		/// the later steps, leaving the parameters that were already added in place.
		/// </summary>
		public static async Task<bool> ReadCompanyParams()
		{
			try
			{
				MultiPostSend msx = new MultiPostSend();
				msx.AddParam("action", "get_company_params", MultiParamType.Field);
				string answerx = await msx.GetResp(DefaultData._instance.URI);
				JObject jsonx = JObject.Parse(answerx);
				foreach (var d in jsonx["result"])
				{
					SessionInfo.Instance.AddCompanyParam(JSONHelper.GetString(d["param_name"]), JSONHelper.GetString(d["param_value"]));
				}
				SessionInfo.Instance.CompanyInfo.Parse(jsonx["company"]);
				SessionInfo.Instance.CompanyInfo.ParseEmsFolders(jsonx["ems_folders"]);
				SetSlackHandler();
			}
			catch (Exception ex)
			{
				Logger.LightSave(ex);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Asks for a zipped list of invoice pictures filtered by status; the default -1 is sent as
		/// "-1". The decompressed list is reversed before the cache update, so callers and the
		/// cache get the server's order backwards.
		/// </summary>
		public static async Task<List<InvoicePic>> GetInvoicePic(int status = -1)
		{
			var list = new List<InvoicePic>();
			try
			{
				MultiPostSend msx = new MultiPostSend();
				msx.AddParam("action", "get_invoice_pics", MultiParamType.Field);
				msx.AddParam("zip", "true", MultiParamType.Field);
				msx.AddParam("status", status.ToString(), MultiParamType.Field);
				var respb = await msx.GetFile(DefaultData._instance.URI + "/", false, 180000);
				byte[] result = ZipHelper.Decompress(respb);				
				var answerx = System.Text.Encoding.UTF8.GetString(result);
				JObject jsonx = JObject.Parse(answerx);
				foreach (var d in jsonx["result"])
				{
					var dx = new InvoicePic(d);
					list.Add(dx);
				}
				list.Reverse();
				DefaultData.Instance.UpdateInvPics(list);
			}
			catch (Exception ex)
			{
			   Logger.LightSave(ex);
			}
			return list;
		}
		/// <summary>
		/// Fetches one picture by id from result. On any error the blank InvoicePic created at the
		/// start is returned.
		/// </summary>
		public static async Task<InvoicePic> GetInvoicePic(long id)
		{
			InvoicePic list = new InvoicePic();
			try
			{
				MultiPostSend msx = new MultiPostSend();
				msx.AddParam("action", "get_invoice_pic", MultiParamType.Field);
				msx.AddParam("pic_id", id.ToString(), MultiParamType.Field);
				string answer = await msx.GetResp(DefaultData._instance.URI);
				var jsonx = JObject.Parse(answer);
				list = new InvoicePic(jsonx["result"]);
			}
			catch (Exception ex)
			{
				Logger.LightSave(ex);
			}
			return list;
		}
		/// <summary>
		/// Uses the same action as the status overload, but with a Unix-time date range and a
		/// plain, uncompressed reply. The server order is kept (no Reverse) before the list goes to
		/// UpdateInvPics.
		/// </summary>
		public static async Task<List<InvoicePic>> GetInvoicePic(DateTime d1, DateTime d2)
		{
			var list = new List<InvoicePic>();
			try
			{
				MultiPostSend msx = new MultiPostSend();
				msx.AddParam("action", "get_invoice_pics", MultiParamType.Field);
				msx.AddParam("sdate", IxroVio.Helpers.DateHelper.GetUnixTime(d1).ToString(), MultiParamType.Field);
				msx.AddParam("edate", IxroVio.Helpers.DateHelper.GetUnixTime(d2).ToString(), MultiParamType.Field);
				string answer = await msx.GetResp(DefaultData._instance.URI);
				var jsonx = JObject.Parse(answer);
				{
					foreach (var d in jsonx["result"])
					{
						var dx = new InvoicePic(d);
						list.Add(dx);
					}
				}
				DefaultData.Instance.UpdateInvPics(list);
			}
			catch (Exception ex)
			{
				Logger.LightSave(ex);
			}
			return list;
		}

	}
}

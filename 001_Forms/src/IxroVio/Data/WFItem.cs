/*
 * Holds one work-file case: vehicle, owner, claim, estimate lines, warehouse parts, assigned
 * persons and key/value params, filled either with defaults or from a JSON token. Most per-case
 * params are not stored on the item; the param getters look them up in DefaultData.Instance by
 * Envelope_id, so that id must be set before they are used. On top of this data it computes the
 * unscheduled part count, the taxed estimate total (GetCor), the estimated completion date and
 * whether the current SessionInfo user may see the case.
 */
using IxroVio.EvenManager;
using IxroVio.Helpers;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data
{
	/// <summary>
	/// Both constructors end by creating colItemData with a reference to this instance, so it
	/// exists even when JSON parsing fails.
	/// </summary>
	public class WFItem
	{
		[JsonIgnore]
		public ColItemData colItemData;
		public int unread_msg = 0;
		public bool global_found;
		public bool similar { get; set; }
		public int insurance_id { get; set; } = 0;
		public bool isCustomerFiles { get; set; } = false;
		public bool isCustomerWA { get; set; } = false;
		public bool isScanFiles { get; set; } = false;
		public bool SubletExist { get; set; } = false;
		public bool isReview { get; set; } = true;
		public bool CoreChExist { get; set; } = false;
		public decimal db_hours { get; set; } = 0;
		public decimal mod_lb_hours { get; set; } = 0;

		/// <summary>
		/// Recomputed on every read through GetEcdDate, which queries DefaultData params each time.
		/// </summary>
		public DateTime item_ecd_date { get { return GetEcdDate(); } }
		/// <summary>
		/// Source token kept by the JSON constructor; it stays null when the default constructor is
		/// used.
		/// </summary>
		private JToken t;
		/// <summary>
		/// Counts priced part lines (part_type containing "PA", act_price above 0) minus the
		/// warehouse parts matching any of them by db reference or by trimmed, upper-cased OEM
		/// number. A match is counted per warehouse part, not per line: 3 priced lines and 2
		/// matching parts give 1.
		/// </summary>
		public int GetUscheduledPart()
		{
			var det = det_list
					.Where(i => i.part_type.IndexOf("PA") > -1 && i.act_price > 0)
					.ToList();
			if (det == null || det.Count == 0)
				return 0;
			var count = 0;

			foreach (var p in parts_list)
			{
				var x = det.FirstOrDefault(i => i.db_reference == p.db_ref || i.oem_number.Trim().ToUpper() == p.oem_number.Trim().ToUpper());
				if (x != null)
					count++;
			}

			return det.Count - count;
		}

		/// <summary>
		/// Years above 1000 are cut to two digits, so 2019 gives "19 " + Make; a year such as 999
		/// is kept whole.
		/// </summary>
		public string GetYM()
		{
			var y = Year.ToString();
			if (Year > 1000)
				y = y.Substring(2, 2);
			return y + " " + Make;
		}
		public WFItem()
		{
			company_id = 0;
			tmp_towing = 0;
			env_no = "";
			insurance_id = 0;
			isReview = true;
			stat_dur = 0;
			db_hours = 0;
			deductable = 0;
			bett_amnt = 0;
			mod_lb_hours = 0;
			color_coast = 0;
			Index = 0;
			case_priority = 0;
			isCustomerFiles = false;
			isCustomerWA = false;
			isScanFiles = false;
			SubletExist = false;
			CoreChExist = false;
			OwnerName = "";
			OwnerPhone = "";
			create_date = DateTime.Now;
			colItemData = new ColItemData(this);
		}

		/// <summary>
		/// Keys read with a plain indexer and no null check (count, envelope_id, claim_number,
		/// contacts[0], image and others) throw when absent. Control then jumps to the catch, so
		/// fields assigned before the failing key keep their JSON values and the rest keep their
		/// initializers.
		/// </summary>
		public WFItem(JToken j)
		{
			t = j;
			try
			{
				// The count array is read first but used only near the end, to build pesic.
				var count = j["count"].Select(jv => (int)jv).ToArray();
				Envelope_id = j["envelope_id"].Value<long>();
				company_id = j["company_id"].Value<int>();
				claim = j["claim_number"].Value<string>();
				ins_name = j["ins_grp_id"].Value<string>();
				// ins_grp_id is read twice, as text for ins_name and as a number for insurance_id.
				insurance_id = j["ins_grp_id"].Value<int>();
				Year = j["vehicle_production_year"].Value<int>();
				Make = j["vehicle_make_desc"].Value<string>();
				Model = j["vehicle_model"].Value<string>();
				Vin = j["vehicle_vin"].Value<string>();
				// The key is spelled owner_pone in the incoming JSON; a missing key gives an empty
				// phone.
				OwnerPhone = j["owner_pone"] != null ? j["owner_pone"].Value<string>() : "";
				transmit_date = j["transmit_date"].Value<DateTime>();
				case_priority = j["case_priority"] != null ? j["case_priority"].Value<int>() : 0;
				Status = j["wf_status"] != null ? j["wf_status"].Value<int>() : 0;
				OwnerName = j["contacts"][0]["name"].Value<string>();
				plate = j["plate_number"].Value<string>();

				isReview = j["is_review_invite_enabled"].Value<bool>();
				imageUrl = j["image"].Value<string>();
				owner_user = j["owner_user"] != null ? j["owner_user"].Value<int>() : 0;
				invoice_no = j["invoice_no"] != null ? j["invoice_no"].Value<string>() : "";
				color_coast = j["color_coast"] != null ? j["color_coast"].Value<double>() : 0;
				if (j["sublets"] != null)
					SubletExist = j["sublets"].Value<bool>();
				if (j["core_chrg"] != null)
					CoreChExist = j["core_chrg"].Value<bool>();
				// Hours arrive as strings and are converted with WFData.TryDecimal.
				if (j["hrs"] != null)
					db_hours = WFData.TryDecimal(j["hrs"].Value<string>());
				if (j["mod_hrs"] != null)
					mod_lb_hours = WFData.TryDecimal(j["mod_hrs"].Value<string>());
				if (j["database_date"] != null)
					database_date = j["database_date"].Value<DateTime>();
				if (j["create_date"] != null)
					create_date = j["create_date"].Value<DateTime>();
				if (j["deductible"] != null)
				{
					int ded = 0;
					// The deductible is parsed as an integer, so text like "250.50" fails TryParse
					// and leaves 0.
					int.TryParse(j["deductible"].Value<string>(), out ded);
					deductable = ded;
				}
				if (j["env_no"] != null)
					env_no = j["env_no"].Value<string>();
				if (j["bett_amnt"] != null)
				{
					double ba = 0;
					double.TryParse(j["bett_amnt"].Value<string>(), out ba);
					bett_amnt = ba;
				}
				// Only when the key exists; an unparseable value falls back to create_date, read
				// just above or left at DateTime.Now. A missing key leaves drop_date at its
				// DateTime.Now initializer.
				if (j["drop_date"] != null)
				{
					DateTime dd;
					if (DateTime.TryParse(j["drop_date"].Value<string>(), out dd))
						drop_date = dd;
					else
						drop_date = create_date;
				}
				if (j["is_similar"] != null)
				{
					var isl = false;
					bool.TryParse(j["is_similar"].Value<string>(), out isl);
					similar = isl;
				}
				case_closed = j["case_closed"].GetBool();
				pesic = new PESIC(count);
				BtEstList = j.GetBtEst();
				var cs = 0;
				int.TryParse(j["customer_status"].Value<string>(), out cs);
				// customer_status is cumulative: 25 sets only isCustomerFiles, while 30 or more
				// sets both flags. Non-numeric text parses to 0 and sets neither.
				if (cs >= 20)
					isCustomerFiles = true;
				if (cs >= 30)
					isCustomerWA = true;
				var issc = false;
				bool.TryParse(j["is_scan_files"].Value<string>(), out issc);
				isScanFiles = issc;
				// Runs after the fields above are filled, because it receives this instance
				// together with the shared status history.
				stat_dur = Helpers.HistoryHelper.GetCurrentDuration(this, DefaultData.Instance.h_stat);
				// Every contact becomes an OwnerInfo; an exception partway through leaves owners
				// partly filled.
				foreach (var ow in j["contacts"])
				{
					owners.Add(new OwnerInfo() { Name = ow["name"].Value<string>(), cid = ow["cid"].Value<int>(), Role = ow["own_role"].Value<string>() });
				}
			}
			catch (Exception e)
			{
				// The reset covers only these scalars; claim, Make, Vin, Envelope_id and lists
				// filled before the failure keep their values.
				company_id = 0;
				tmp_towing = 0;
				env_no = "";
				insurance_id = 0;
				isReview = true;
				stat_dur = 0;
				db_hours = 0;
				deductable = 0;
				bett_amnt = 0;
				mod_lb_hours = 0;
				color_coast = 0;
				Index = 0;
				case_priority = 0;
				isCustomerFiles = false;
				isCustomerWA = false;
				isScanFiles = false;
				SubletExist = false;
				CoreChExist = false;
				OwnerName = "";
				OwnerPhone = "";
			}
			colItemData = new ColItemData(this);

		}
		/// <summary>
		/// Not cached: each read asks DefaultData for the notes of this Envelope_id.
		/// </summary>
		public List<CaseNotes> CaseNotes { get { return DefaultData.Instance.GetCaseNotes(Envelope_id); } }

		/// <summary>
		/// Lists are assigned by reference, so this item and e share them afterwards. OwnerPhone,
		/// OwnerAddress, EstimateFileId, Params, det_params, staitList, clist and colItemData are
		/// not copied; colItemData stays bound to this instance.
		/// </summary>
		public void UpdateItem(WFItem e)
		{
			tmp_towing = e.tmp_towing;
			claim = e.claim;
			ins_name = e.ins_name;
			insurance_id = e.insurance_id;
			plate = e.plate;
			env_no = e.env_no;
			EstSystem = e.EstSystem;
			unique_id = e.unique_id;
			isCustomerFiles = e.isCustomerFiles;
			isCustomerWA = e.isCustomerWA;
			isScanFiles = e.isScanFiles;
			SubletExist = e.SubletExist;
			isReview = e.isReview;
			CoreChExist = e.CoreChExist;
			transmit_date = e.transmit_date;
			database_date = e.database_date;
			create_date = e.create_date;
			db_hours = e.db_hours;
			mod_lb_hours = e.mod_lb_hours;
			Envelope_id = e.Envelope_id;
			Vin = e.Vin;
			Year = e.Year;
			Make = e.Make;
			Model = e.Model;
			Index = e.Index;
			Status = e.Status;
			case_priority = e.case_priority;
			OwnerName = e.OwnerName;
			owners = e.owners;
			imageUrl = e.imageUrl;
			pesic = e.pesic;
			BtEstList = e.BtEstList;
			add_info = e.add_info;
			prec_list = e.prec_list;
			det_list = e.det_list;
			history_stat = e.history_stat;
			parts_list = e.parts_list;
			stat_dur = e.stat_dur;
			deductable = e.deductable;
			bett_amnt = e.bett_amnt;
			company_id = e.company_id;
			color_coast = e.color_coast;
			owner_user = e.owner_user;
			drop_date = e.drop_date;
			invoice_no = e.invoice_no;
			similar = e.similar;
			case_closed = e.case_closed;
		}

		/// <summary>
		/// Reads the local Params list, not DefaultData and not the case_closed property; a missing
		/// or unparseable value means false. IsPaid follows the same rule for estimate_paid.
		/// </summary>
		public bool IsClosed()
		{
			var p = Params.FirstOrDefault(i => i.param == "case_closed");
			if (p != null)
			{
				bool cc = false;
				bool.TryParse(p.value, out cc);
				return cc;
			}
			return false;
		}
		public bool IsPaid()
		{
			var p = Params.FirstOrDefault(i => i.param == "estimate_paid");
			if (p != null)
			{
				bool cc = false;
				bool.TryParse(p.value, out cc);
				return cc;
			}
			return false;
		}
		public long Envelope_id { get; set; }
		public int Index { get; set; } = 0;
		public int Status { get; set; } =0;
		public int owner_user { get; set; } =0;
		public int case_priority { get; set; } =0;
		public long stat_dur { get; set; } =0;
		public double deductable { get; set; } =0;
		public double bett_amnt { get; set; } =0;
		public int company_id { get; set; } =0;
		public decimal tmp_towing { get; set; } =0;
		public double color_coast { get; set; } = 0;

		public bool case_closed { get; set; }
		public string claim { get; set; } = "";
		public string ins_name { get; set; } = "";
		public string plate { get; set; } = "";
		public string env_no { get; set; } = "";
		public string OwnerAddress { get; set; } = "";
		public string Vin { get; set; } = "";
		/// <summary>
		/// A default of 2000 means GetYM shows "00" when no year was loaded.
		/// </summary>
		public int Year { get; set; } = 2000;
		public string Make { get; set; } = "";
		public string Model { get; set; } = "";
		public string OwnerName { get; set; } = "";
		public List<OwnerInfo> owners = new List<OwnerInfo>();
		public string imageUrl { get; set; } = "";
		public string OwnerPhone { get; set; } = "";
		public string EstimateFileId { get; set; } = "";
		public string efid { get { return GetEstimateFileIDText(); } }
		/// <summary>
		/// Returns the text between the first and second '-', so "A-123-4" gives "123"; without a
		/// dash it gives "". The catch also covers a null EstimateFileId.
		/// </summary>
		private string GetEstimateFileIDText()
		{
			try
			{
				var id = EstimateFileId.Split('-');
				if (id.Length > 1)
				{
					return id[1];
				}
				return "";
			}
			catch { return ""; }
		}
		/// <summary>
		/// The JSON constructor replaces this with a PESIC built from the count array.
		/// </summary>
		public PESIC pesic = new PESIC();
		public List<Persons> BtEstList = new List<Persons>();
		public List<AddInfoItem> add_info = new List<AddInfoItem>();
		public List<PrecItem> prec_list = new List<PrecItem>();
		public List<DetailItem> det_list = new List<DetailItem>();
		public List<DetailItemParam> det_params = new List<DetailItemParam>();
		public List<WFItemStat> history_stat = new List<WFItemStat>();
		public List<WHPart> parts_list = new List<WHPart>();
		public DateTime transmit_date { get; set; } = DateTime.Now;
		public DateTime database_date { get; set; } = DateTime.Now;
		public DateTime create_date { get; set; } = DateTime.Now;
		public DateTime drop_date { get; set; } = DateTime.Now;
		public string invoice_no { get; set; } = "";
		public List<DataInfo.StaitmentItem> staitList = new List<DataInfo.StaitmentItem>();
		/// <summary>
		/// Only IsClosed and IsPaid read this list; GetParam and the typed getters go to
		/// DefaultData instead.
		/// </summary>
		public List<WFItemParam> Params = new List<WFItemParam>();
		/// <summary>
		/// Returns true whenever a matching param exists, even if its value is not an integer; res
		/// is then 0.
		/// </summary>
		public bool GetIntDetParam(string par, int dbref, out int res)
		{
			res = 0;
			var x = det_params.FirstOrDefault(i => i.param == par && i.db_reference == dbref);
			if (x != null)
			{
				int vl = 0;
				int.TryParse(x.value, out vl);
				res = vl;
				return true;
			}

			return false;
		}
		public string Email { get; set; } = "";
		public string LNAme { get; set; } = "";
		public string State { get; set; } = "";
		public string City { get; set; } = "";
		public string Addr { get; set; } = "";
		public string Zip { get; set; } = "";
		/// <summary>
		/// Reverses the words only when there are fewer than three, so "A B" becomes "B A"; three
		/// or more words return the trimmed name unchanged.
		/// </summary>
		public string ReversName
		{
			get
			{
				string name = this.OwnerName;
				var names = name.Trim().Split(' ');
				Array.Reverse(names);
				if (names.Length < 3)
				{
					name = "";
					foreach (var n in names)
					{
						name += n + " ";
					}
				}
				return name.Trim();
			}
		}
		public List<string> clist = new List<string>();
		public string est_name = "";
		public string GetYMM()
		{
			return Year.ToString() + " " + Make + " " + Model;
		}
		public string GetYMMLong()
		{
			return Year.ToString() + " " + Make + " " + Model + " " + Vin + " " + env_no;
		}
		/// <summary>
		/// Over 27 characters the text is cut to 26 and ".." is appended, giving 28 characters.
		/// </summary>
		public string GetYMMShort()
		{
			string s = "";
			s = Year.ToString() + " " + Make + " " + Model;
			if (s.Length > 27)
				return s.Substring(0, 26) + "..";
			else
				return s;
		}
		public DateTime last_stat_date = DateTime.Today;
		public string parts_received { get; set; } = "";
		public string unique_id { get; set; } = "";
		public string EstSystem { get; set; } = "";
		/// <summary>
		/// When several entries share the id, the last one wins; no match gives "". GetDetailName
		/// follows the same rule.
		/// </summary>
		public string GetPrec(int id)
		{
			string s = "";
			foreach (var p in prec_list)
			{
				if (p.prec_id == id)
				{
					s = p.desc;
				}
			}
			return s;
		}
		public string GetDetailName(int id)
		{
			string s = "";
			foreach (var p in det_list)
			{
				if (p.db_reference == id)
				{
					s = p.line_description;
				}
			}
			return s;
		}
		/// <summary>
		/// Returns true if any person has role 8; current is set only when one of them is the
		/// session user.
		/// </summary>
		public bool IsAssignEstimator(out bool current)
		{
			var est = BtEstList.Where(i => i.role == 8).ToList();
			current = false;
			if (est.Count > 0)
			{
				foreach (var e in est)
				{
					if (e.user_id == SessionInfo.Instance.user_id)
					{
						current = true;
						break;
					}
				}
				return true;
			}


			return false;
		}
		/// <summary>
		/// Referral sessions skip role checks: the case must belong to the user or to their default
		/// insurer, which must be nonzero. Type 1 with wflow admits users without roles 3, 8 and 13
		/// at once. Users with those roles need role 2, role 23, or role 8 together with
		/// IsEstimatorSeeAll. Everyone else falls through to the assignment loop. There, roles 14
		/// to 18 count only when BtEstList is not empty. Type 2 requires an assignment, and any
		/// other typeCheck returns false.
		/// </summary>
		public bool CheckIsToMe(bool wflow = false, int typeCheck = 1)
		{
			if (SessionInfo.Instance.IsReferal)
			{
				if (owner_user == SessionInfo.Instance.user_id
					|| (insurance_id == SessionInfo.Instance.def_ins && SessionInfo.Instance.def_ins != 0))
					return true;
				return false;
			}
			switch (typeCheck)
			{
				case 1:
					if ((SessionInfo.Instance.roles.Contains(3)
					|| SessionInfo.Instance.roles.Contains(8)
					|| SessionInfo.Instance.roles.Contains(13))
					&& wflow)
					{
						if (SessionInfo.Instance.roles.Contains(2) || ((SessionInfo.Instance.IsEstimatorSeeAll && SessionInfo.Instance.roles.Contains(8)) || SessionInfo.Instance.roles.Contains(23)))
						{
							return true;
						}
					}
					else
					if (wflow)
					{
						return true;
					}

					foreach (var p in BtEstList)
					{
						if (p.user_id == SessionInfo.Instance.user_id
						|| SessionInfo.Instance.roles.Contains(14)
						|| SessionInfo.Instance.roles.Contains(15)
						|| SessionInfo.Instance.roles.Contains(16)
						|| SessionInfo.Instance.roles.Contains(17)
						|| SessionInfo.Instance.roles.Contains(18))
						{
							return true;
						}
					}

					break;
				case 2:
					foreach (var p in BtEstList)
					{
						if (p.user_id == SessionInfo.Instance.user_id)
						{
							return true;
						}
					}
					break;
			}
			return false;
		}
		public bool CheckIsToMePart()
		{
			foreach (var p in BtEstList)
			{
				if (p.user_id == SessionInfo.Instance.user_id)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// For each incoming person with no entry of the same user_id and type, raises
		/// SetCheckedBTEst with a JSON tuple (Item1 envelope id, Item2 type, Item3 user id).
		/// BtEstList itself is not changed.
		/// </summary>
		public void CheckBTEst(List<Persons> btEstList)
		{
			foreach (var p in btEstList)
			{
				bool isfind = false;
				foreach (var b in BtEstList)
				{
					if (b.user_id == p.user_id && b.type == p.type)
						isfind = true;
				}
				if (!isfind)
				{
					dynamic b = new Tuple<long, int, int>(Envelope_id, p.type, p.user_id);
					WFEventManager.Event(this, Events.SetCheckedBTEst, JsonConvert.SerializeObject(b, Formatting.Indented));

				}
			}
		}

		/// <summary>
		/// A part line is one with part_type "PAR" or a non-empty OEM number; PartsRecieved uses
		/// the same rule.
		/// </summary>
		public bool PartsExist()
		{
			foreach (var i in det_list)
			{
				if (i.part_type == "PAR" || i.oem_number != "")
				{
					return true;
				}

			}
			return false;
		}
		/// <summary>
		/// x is always 1; y counts warehouse parts with the same OEM number and envelope id as d.
		/// </summary>
		public void GetRecievedParts(DetailItem d, out int x, out int y)
		{
			x = 1;
			y = 0;
			foreach (var p in parts_list)
			{
				if (p.oem_number == d.oem_number && p.envelope_id == d.envelope_id)
				{
					y++;
				}
			}

		}
		/// <summary>
		/// Each part line needs at least one warehouse part with exactly the same OEM number. With
		/// no part lines, both counts are 0 and the result is true.
		/// </summary>
		public bool PartsRecieved()
		{
			int x = 0, y = 0;
			foreach (var i in det_list)
			{
				if (i.part_type == "PAR" || i.oem_number != "")
				{
					x++;
					if (parts_list.Any(p => p.oem_number == i.oem_number))
					{
						y++;
					}
				}

			}
			if (x == y)
			{
				return true;
			}

			return false;
		}
		public bool CutInExist
		{
			get
			{
				foreach (var i in det_list)
				{
					if (i.CatInt)
						return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Gives the minutes from now to the manual_ecd param, negative when that date has passed;
		/// a date two hours ahead gives about 120.
		/// </summary>
		public bool GetManualECD(out double my)
		{
			my = 0;
			foreach (var item in DefaultData.Instance.GetWFitemParam(Envelope_id))
			{
				if (item.param == "manual_ecd")
				{
					DateTime my1 = DateTime.Now;
					if (DateTime.TryParse(item.value, out my1))
					{
						my = (my1 - DateTime.Now).TotalMinutes;
						return true;
					}
				}
			}
			return false;
		}
		public bool GetManualECDDate(out DateTime my)
		{
			my = DateTime.MinValue;
			foreach (var item in DefaultData.Instance.GetWFitemParam(Envelope_id))
			{
				if (item.param == "manual_ecd")
				{
					DateTime my1;
					if (DateTime.TryParse(item.value, out my1))
					{
						my = my1;
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Starts from the drop_date field, not GetDropdate. Because my1 is a DateTime, the call
		/// binds to the DateTime overload, so a parseable manual_ecd replaces the date outright.
		/// Otherwise db_hours / TouchTime days are added: 12 hours at a TouchTime of 6 gives
		/// drop_date plus 2 days. A zero TouchTime throws on decimal division, the catch swallows
		/// it, and drop_date is returned.
		/// </summary>
		public DateTime GetEcdDate()
		{

			var ss = drop_date;
			try
			{
				DateTime my1 = DateTime.Now;
				if (GetManualECD(out my1))
				{
					ss = my1;
				}
				else
				{
					var dr1 = db_hours / (decimal)WFSettings.Instance.TouchTime;
					double w1 = 0;
					double.TryParse(dr1.ToString(), out w1);
					ss = ss.AddDays(w1);

				}
			}
			catch { }
			return ss;
		}
		public bool GetManualECD(out DateTime my)
		{
			my = DateTime.MinValue;
			foreach (var item in DefaultData.Instance.GetWFitemParam(Envelope_id))
			{
				if (item.param == "manual_ecd")
				{
					DateTime my1;
					if (DateTime.TryParse(item.value, out my1))
					{
						my = my1;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Takes the first param with that name from DefaultData and reports true even if its value
		/// is empty.
		/// </summary>
		public bool GetParam(string v, out string par)
		{
			par = "";
			foreach (var item in DefaultData.Instance.GetWFitemParam(Envelope_id))
			{
				if (item.param == v)
				{
					par = item.value;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Found but unparseable values return true with par false.
		/// </summary>
		public bool GetBoolParam(string v, out bool par)
		{
			par = false;
			foreach (var item in DefaultData.Instance.GetWFitemParam(Envelope_id))
			{
				if (item.param == v)
				{
					par = bool.TryParse(item.value, out bool date) ? date : false;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Differs from GetMinDateTimeParam only in the value left on a miss: now instead of
		/// DateTime.MinValue.
		/// </summary>
		public bool GetDateTimeParam(string v, out DateTime x)
		{
			x = DateTime.Now;
			if (GetParam(v, out string p) && DateTime.TryParse(p, out DateTime dt))
			{
				x = dt;
				return true;
			}
			return false;
		}
		public bool GetMinDateTimeParam(string v, out DateTime x)
		{
			x = DateTime.MinValue;
			if (GetParam(v, out string p) && DateTime.TryParse(p, out DateTime dt))
			{
				x = dt;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Returns true once the param exists, even if parsing fails and x stays 0; GetDecimalParam
		/// behaves the same.
		/// </summary>
		public bool GetDoubleParam(string v, out double x)
		{
			x = 0;
			if (GetParam(v, out string p))
			{
				double.TryParse(p, out double d);
				x = d;
				return true;
			}
			return false;
		}
		public bool GetDecimalParam(string v, out decimal x)
		{
			x = 0;
			if (GetParam(v, out string p))
			{
				decimal.TryParse(p, out decimal d);
				x = d;
				return true;
			}
			return false;
		}
		/// <summary>
		/// An empty det_list is replaced with this envelope's lines from all_details. Each line
		/// adds its modified hours when nonzero, else its database hours: lines (2, mod 3) and
		/// (1.5, mod 0) give 4.5.
		/// </summary>
		public decimal GetHours()
		{
			if (det_list.Count == 0)
			{
				det_list = DefaultData.Instance.all_details.Where(i => i.envelope_id == Envelope_id).ToList();
			}
			var plh = default(decimal);
			try
			{
				foreach (var item in det_list)
				{
					plh += item.mod_db_hours != 0 ? item.mod_db_hours : item.db_hours;
				}
			}
			catch { }
			return plh;
		}
		/// <summary>
		/// Rounds through a two-decimal string, so 1234.567 becomes 1234.57.
		/// </summary>
		public double GetDCor(bool calc = false)
		{
			var c = GetCor(calc);
			double res = 0;
			double.TryParse(c.ToString("F2"), out res);
			return res;
		}
		/// <summary>
		/// Unless calc is true, a positive est_cor param is returned as the total directly. Zero or
		/// a missing value falls through to the line-by-line calculation. Any exception returns the
		/// partial sum, possibly before tax.
		/// </summary>
		public decimal GetCor(bool calc = false)
		{
			var res = default(decimal);
			if (!calc)
			{
				GetDecimalParam("est_cor", out decimal d);
				if (d > 0)
				{
					return d;
				}
			}
			var comm = default(decimal);
			var plh = default(decimal);
			var tmpPM = false;
			var tasked = new List<int>();
			try
			{
				if (det_list.Count == 0)
				{
					det_list = DefaultData.Instance.GetDetails(Envelope_id);
				}

				decimal cpay = 0;
				GetDecimalParam("cstmr_apprns", out cpay);
				foreach (var item in det_list)
				{
					// Lines paid by S, V or C are left out of the total entirely.
					if ((item.who_pays == "S"
						|| item.who_pays == "V"
						|| item.who_pays == "C"))
						continue;
					// A paint-materials line, not flagged S, means the estimate already prices
					// materials, so the rate-based charge below is skipped.
					if (item.line_description.ToUpper().Contains("PAINT") && item.line_description.ToUpper().Contains("MATERIALS") && !item.line_indicator.Contains("S"))
					{
						tmpPM = true;
					}
					// LAR hours are collected only to price paint materials when no such line
					// exists.
					if (item.labor_type == "LAR")
					{
						plh += item.mod_db_hours != 0 ? item.mod_db_hours : item.db_hours;
					}
					// comm collects untaxed amounts, which are later kept out of the tax
					// calculation.
					if (!item.labor_tax && item.labor_amount != 0)
						comm += item.labor_amount;

					// Part price, DMS markup and misc amount are counted once per unique_sequence;
					// the markup is left out for EstSystem "C".
					if (!tasked.Contains(item.unique_sequence))
					{
						tasked.Add(item.unique_sequence);
						if (!item.part_tax)
						{
							if (item.part_type.Trim() != "PAS" && item.part_type.Trim().Contains("PA") && item.act_price != 0)
								comm += (decimal)item.qty * item.act_price;
						}
						res += (decimal)item.qty * item.act_price;
						if (item.act_price != 0)
						{
							res += this.EstSystem == "C" ? 0 : item.part_dmsk_m;
						}
						res += item.misc_amount;
					}
					// Labor is added for every line, including repeated sequences.
					res += item.labor_amount;
				}

				if (!tmpPM)
				{
					res += GetPaintMaterialsBRate(plh);
				}
				// Customer-paid amounts from the cstmr_apprns param are subtracted before tax.
				res -= cpay;

				// Taxable amount above 5000 is taxed at 6%, the first 5000 at TaxAmnt. With res
				// 7000, comm 1000 and tax 8, the result is 1060 + 1000 + 5400 = 7460.
				if (res - comm > 5000)
				{
					res = ((res - comm - 5000) * (decimal)1.06) + comm + ((5000) * ((100 + Convert.ToDecimal(WFSettings.Instance.TaxAmnt)) / 100));
				}
				else if (res > 0)
				{
					// Example: res 3000, comm 500 and tax 8 give 2500 × 1.08 + 500 = 3200; a total
					// of zero or less stays untaxed.
					res = ((res - comm) * ((100 + Convert.ToDecimal(WFSettings.Instance.TaxAmnt)) / 100)) + comm;
				}

			}
			catch { }
			return res;
		}
		/// <summary>
		/// A parseable drop_date param wins, else create_date; GetEcdDate does not use this and
		/// reads the drop_date field instead.
		/// </summary>
		public DateTime GetDropdate()
		{
			var dd = DefaultData.Instance.GetWFitemParam(Envelope_id).FirstOrDefault(i => i.envelope_id == Envelope_id && i.param == "drop_date");
			if (dd != null && DateTime.TryParse(dd.value, out DateTime dt))
			{
				return dt;
			}

			return create_date;
		}
		/// <summary>
		/// Gives each detail line the params sharing its db_reference; the det_params field is not
		/// touched.
		/// </summary>
		public void ParseDetParams(List<DetailItemParam> dplist)
		{
			foreach (var d in det_list)
			{
				d.param = dplist.Where(i => i.db_reference == d.db_reference).ToList();
			}
		}
		/// <summary>
		/// The paint_rate param is used when positive, otherwise 26 per hour; 3.5 hours at the
		/// default gives 91.
		/// </summary>
		public decimal GetPaintMaterialsBRate(decimal plh)
		{
			decimal wol = 0;
			try
			{
				if (GetParam("paint_rate", out string par))
				{
					decimal.TryParse(par, out decimal dep);
					var qw1 = dep > 0 ? dep : new decimal(26);
					wol = plh * qw1;
				}
				else
					wol = plh * new decimal(26);
			}
			catch { }
			return wol;
		}
		/// <summary>
		/// Only open notes of type 4 (status 0) contribute supplement ids.
		/// </summary>
		public List<string> GetNodeSupps()
		{
			var l = new List<string>();
			var lc = CaseNotes.Where(i => i.type == 4 && i.status == 0).ToList();
			foreach (var i in lc)
			{
				l.AddRange(i.GetSuppsList());
			}
			return l;
		}
		/// <summary>
		/// Removes the id from every open type-4 note and rewrites f1 only if something was removed
		/// and ids remain. A note whose list ends up empty is marked status 2. Every such note is
		/// saved, changed or not.
		/// </summary>
		public void DelSuppFromNode(int id)
		{
			var lc = CaseNotes.Where(i => i.type == 4 && i.status == 0).ToList();
			foreach (var i in lc)
			{
				var l = i.GetSuppsList();
				var nodsupps = l.Where(g => g == id.ToString()).ToList();
				foreach (var s in nodsupps)
				{
					l.Remove(s);
				}
				if (nodsupps.Count > 0 && l.Count > 0)
				{
					i.f1 = "sup_ids=" + string.Join(",", l);
				}
				if (l.Count == 0)
				{
					i.status = 2;
				}
				DataReader.SetCaseNote(i);
			}
		}
		/// <summary>
		/// The range is inclusive; a missing param gives DateTime.MinValue, which fails unless
		/// dstart is MinValue.
		/// </summary>
		public bool CheckDfrWeek(DateTime dstart, DateTime dend)
		{
			GetMinDateTimeParam("wf_status_time", out DateTime dw);
			if (dw >= dstart && dw <= dend)
			{
				return true;
			}
			return false;
		}
		public decimal GetManualLine()
		{
			decimal wol = 0;
			try
			{
				var d = det_list.Where(i => i.est_type == 1 && (i.who_pays == "I" || i.who_pays == "C")).ToList();
				foreach (var item in d)
				{
					wol += item.act_price;
					wol += item.labor_amount;
				}
			}
			catch { }
			return wol;
		}

		/// <summary>
		/// The param holds a JSON array of services; each adds the company tax for its price text
		/// plus the price. A parse error keeps what was summed so far.
		/// </summary>
		public decimal GetAddServTotal()
		{
			decimal total = 0;
			if (GetParam("customer_off_serv_list", out string s1))
			{
				try
				{
					foreach (var j in JToken.Parse(s1))
					{
						var taxS = j["price"].GetString();
						decimal taxDec = Convert.ToDecimal(SessionInfo.Instance.GetCompanyTax(taxS));
						total += taxDec;
						total += j["price"].GetDecimal();
					}
				}
				catch { }
			}

			return total;
		}
	}
}

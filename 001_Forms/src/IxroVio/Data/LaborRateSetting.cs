using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// The labor rates of each insurance (LaborRatesParam), kept in the company param "labor_rates"
    /// as the JSON list of LaborRateSettingItem; ReadCompanyParams loads it with the other params.
    /// </summary>
    public partial class LaborRateSetting
    {
        public const string ParamName = "labor_rates";

        List<LaborRateSettingItem> Read()
        {
            if (!SessionInfo.Instance.GetCompanyParams(ParamName, out string json) || string.IsNullOrWhiteSpace(json))
                return new List<LaborRateSettingItem>();
            try
            {
                return JsonConvert.DeserializeObject<List<LaborRateSettingItem>>(json) ?? new List<LaborRateSettingItem>();
            }
            catch (JsonException)
            {
                return new List<LaborRateSettingItem>();
            }
        }

        /// <summary>
        /// The rates saved for the insurance, false when it has none
        /// </summary>
        public bool GetLaborRateItem(int ins_id, out LaborRateSettingItem item)
        {
            item = Read().FirstOrDefault(i => i.ins_id == ins_id);
            return item != null;
        }

        /// <summary>
        /// The insurance's rates as the JSON that CaseHelper.ParseEMSRate reads ({"List":[{LaborType, LaborRate}]}), "" when it has none
        /// </summary>
        public string GetJsonRates(int ins_id)
        {
            return GetLaborRateItem(ins_id, out LaborRateSettingItem item) ? JsonConvert.SerializeObject(item) : "";
        }

        /// <summary>
        /// Puts the insurance's rates in place of what it had and saves the company param
        /// </summary>
        public Task<bool> SaveItem(LaborRateSettingItem item)
        {
            var list = Read();
            list.RemoveAll(i => i.ins_id == item.ins_id);
            list.Add(item);
            return DataReader.SetCompanyParam(ParamName, JsonConvert.SerializeObject(list));
        }
    }
}

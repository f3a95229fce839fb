/*
 * Models a checklist and its fields. The checklist can be read from three JSON shapes. The
 * template shape uses lowercase keys (id, name, fields) and is read by ParseFields. The stored
 * shape uses Pascal-case keys and also carries field values, which ParseFieldsWithAnswer reads,
 * either from a JToken or, in ParseFromDC, from a raw string. GetWebFieldList writes the fields
 * back out in the template shape. ParseFieldsAnswer puts values into fields that already exist.
 * The checklist and each field also keep their own key=value data through the base class, and
 * every constructor calls ParseData after setting data.
 */
using IxroVio.Data.Abstract;
using IxroVio.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IxroVio.Data.CheckList
{
    public class CaseCheckList:DataDictionaryClass
    {
        public int CaseCheckListId { get; set; }
        public string CaseCheckListName { get; set; } = "";

        public List<CaseCheckListField> Fields = new List<CaseCheckListField>();

        /// <summary>
        /// Starts at -10 until a constructor or a parse method sets it.
        /// </summary>
        public int CaseCheckObjectId { get; set; } = -10;

        public CaseCheckListType Type;

        public long CaseCheckListEnvelope { get; set; }

        public string _roles { get; set; } = "";

        /// <summary>
        /// Parsed from _roles on every read. Entries that are not integers are skipped, so "1,x, 3"
        /// gives [1, 3]. The list is new on each read, so adding to it does not change _roles.
        /// </summary>
        public List<int> Roles
        {
            get
            {
                List<int> r = new List<int>();
                if(!string.IsNullOrEmpty(_roles))
                {
                    foreach (string s in _roles.Split(','))
                    {
                        if(int.TryParse(s,out int i))
                        {
                            r.Add(i);
                        }
                    }
                }
                return r;
            }
        }

        public CaseCheckList() { }
        /// <summary>
        /// Each field is copied into a new CaseCheckListField, so changing a field in the copy
        /// leaves the source unchanged.
        /// </summary>
        public CaseCheckList(CaseCheckList _clist)
        {
            CaseCheckListId = _clist.CaseCheckListId;
            CaseCheckListName = _clist.CaseCheckListName;
            CaseCheckObjectId = _clist.CaseCheckObjectId;
            Type = _clist.Type;
            _roles = _clist._roles;
            data = _clist.data;
            ParseData();
            foreach (CaseCheckListField field in _clist.Fields)
            {
                Fields.Add(new CaseCheckListField(field));
            }
        }
        /// <summary>
        /// Reads the template shape with lowercase keys. Fields get their definitions but no
        /// values.
        /// </summary>
        public CaseCheckList(JToken j)
        {
            CaseCheckListId = JSONHelper.GetInt(j["id"]);
            CaseCheckListName = JSONHelper.GetString(j["name"]);
            CaseCheckObjectId = JSONHelper.GetInt(j["object_id"]);
            Type = (CaseCheckListType)JSONHelper.GetInt(j["type"]);
            _roles = JSONHelper.GetString(j["roles"]);
            data = JSONHelper.GetString(j["data"]);
            ParseData();
            ParseFields(j["fields"]);
        }
        /// <summary>
        /// Reads the stored shape, which has Pascal-case list keys and a "fields" array whose
        /// entries carry their values.
        /// </summary>
        public CaseCheckList(long envelope_id, JToken j)
        {
            CaseCheckListId = JSONHelper.GetInt(j["CaseCheckListId"]);
            CaseCheckListName = JSONHelper.GetString(j["CaseCheckListName"]);
            CaseCheckObjectId = JSONHelper.GetInt(j["CaseCheckObjectId"]);
            CaseCheckListEnvelope = JSONHelper.GetLong(j["CaseCheckListEnvelope"]);
            Type = (CaseCheckListType)JSONHelper.GetInt(j["Type"]);
            _roles = JSONHelper.GetString(j["roles"]);
            data = JSONHelper.GetString(j["data"]);
            ParseData();
            ParseFieldsWithAnswer(j["fields"]);
        }

        /// <summary>
        /// Matches each JSON entry to an existing field by CaseCheckListFieldId. Entries that match
        /// no field are ignored, and if ids repeat, the first match wins. The value is converted by
        /// the field's own Type, not by the JSON token. A type not listed in the switch leaves the
        /// current value unchanged.
        /// </summary>
        public void ParseFieldsAnswer(JToken jToken)
        {
            foreach (var field in jToken)
            {
                // The JSON id is read again for each candidate field, inside the lambda.
                CaseCheckListField f = Fields.FirstOrDefault(i => i.CaseCheckListFieldId == JSONHelper.GetInt(field["CaseCheckListFieldId"]));
                if (f != null)
                {
                    switch (f.Type)
                    {
                        case CaseCheckListFieldType.Check:
                            f.CaseCheckListFieldValue = JSONHelper.GetBool(field["CaseCheckListFieldValue"]);
                            break;
                        case CaseCheckListFieldType.Integer:
                            f.CaseCheckListFieldValue = JSONHelper.GetInt(field["CaseCheckListFieldValue"]);
                            break;
                        case CaseCheckListFieldType.Double:
                            f.CaseCheckListFieldValue = JSONHelper.GetDouble(field["CaseCheckListFieldValue"]);
                            break;
                        case CaseCheckListFieldType.Text:
                            f.CaseCheckListFieldValue = JSONHelper.GetString(field["CaseCheckListFieldValue"]);
                            break;
                        case CaseCheckListFieldType.ImagePath:
                            f.CaseCheckListFieldValue = JSONHelper.GetString(field["CaseCheckListFieldValue"]);
                            break;
                    }
                }
            }
        }
        /// <summary>
        /// New fields are added to Fields, which is not cleared first, so a second call adds the
        /// same fields twice. A Type outside the switch leaves the value null.
        /// </summary>
        public void ParseFieldsWithAnswer(JToken jToken)
        {
            foreach (var field in jToken)
            {
                CaseCheckListField f = new CaseCheckListField();
                f.CaseCheckListFieldId = JSONHelper.GetInt(field["CaseCheckListFieldId"]);
                f.CaseCheckListFieldTitle = JSONHelper.GetString(field["CaseCheckListFieldTitle"]);
                f.CaseCheckListFieldIndex = JSONHelper.GetInt(field["CaseCheckListFieldIndex"]);
                f.CaseCheckListFieldRequired = JSONHelper.GetInt(field["CaseCheckListFieldRequired"]);
                f.data = JSONHelper.GetString(field["data"]);
                f.Type = (CaseCheckListFieldType)JSONHelper.GetInt(field["Type"]);                
                switch (f.Type)
                {
                    case CaseCheckListFieldType.Check:
                        f.CaseCheckListFieldValue = JSONHelper.GetBool(field["CaseCheckListFieldValue"]);
                        break;
                    case CaseCheckListFieldType.Integer:
                        f.CaseCheckListFieldValue = JSONHelper.GetInt(field["CaseCheckListFieldValue"]);
                        break;
                    case CaseCheckListFieldType.Double:
                        f.CaseCheckListFieldValue = JSONHelper.GetDouble(field["CaseCheckListFieldValue"]);
                        break;
                    case CaseCheckListFieldType.Text:
                        f.CaseCheckListFieldValue = JSONHelper.GetString(field["CaseCheckListFieldValue"]);
                        break;
                    case CaseCheckListFieldType.ImagePath:
                        f.CaseCheckListFieldValue = JSONHelper.GetString(field["CaseCheckListFieldValue"]);
                        break;
                }
                // ParseData runs after data is set, so the field's Data dictionary matches its
                // string.
                f.ParseData();
                Fields.Add(f);
            }
        }

        /// <summary>
        /// No value is read here, so CaseCheckListFieldValue stays null for every field added.
        /// </summary>
        public void ParseFields(JToken jToken)
        {
            foreach (var field in jToken)
            {
                CaseCheckListField f = new CaseCheckListField();
                f.CaseCheckListFieldId = JSONHelper.GetInt(field["id"]);
                f.CaseCheckListFieldTitle = JSONHelper.GetString(field["title"]);
                f.CaseCheckListFieldIndex = JSONHelper.GetInt(field["idx"]);
                f.CaseCheckListFieldRequired = JSONHelper.GetInt(field["required"]);
                f.data = JSONHelper.GetString(field["data"]);
                f.Type = (CaseCheckListFieldType)JSONHelper.GetInt(field["type"]);
                f.ParseData();
                Fields.Add(f);
            }
        }

        /// <summary>
        /// Writes the same lowercase keys that ParseFields reads, with Type as its integer. Values
        /// and list-level properties are not included.
        /// </summary>
        public string GetWebFieldList()
        {
            var list = new List<object>();
            foreach (CaseCheckListField f in Fields)
            {
                var field = new 
                { 
                    id = f.CaseCheckListFieldId, 
                    title = f.CaseCheckListFieldTitle,
                    idx = f.CaseCheckListFieldIndex,
                    required = f.CaseCheckListFieldRequired,
                    data = f.data,
                    type = (int)f.Type
                };
                list.Add(field);
            }
            return JsonConvert.SerializeObject(list);
        }

        /// <summary>
        /// Uses the same keys as the stored-shape constructor, except the field array key is
        /// "Fields" with a capital F. Any exception is swallowed, so the properties assigned before
        /// a failure keep their new values.
        /// </summary>
        public void ParseFromDC(string v)
        {
            try
            {
                JObject j = JObject.Parse(v);
                CaseCheckListId = JSONHelper.GetInt(j["CaseCheckListId"]);
                CaseCheckListName = JSONHelper.GetString(j["CaseCheckListName"]);
                CaseCheckObjectId = JSONHelper.GetInt(j["CaseCheckObjectId"]);
                CaseCheckListEnvelope = JSONHelper.GetLong(j["CaseCheckListEnvelope"]);
                Type = (CaseCheckListType)JSONHelper.GetInt(j["Type"]);
                _roles = JSONHelper.GetString(j["roles"]);
                data = JSONHelper.GetString(j["data"]);
                ParseData();
                ParseFieldsWithAnswer(j["Fields"]);
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// A single checklist item. When the parse methods set the value, its runtime type depends on
    /// Type: bool, int, double or string.
    /// </summary>
    public class CaseCheckListField : DataDictionaryClass
    {
        public int CaseCheckListFieldId { get; set; }
        public string CaseCheckListFieldTitle { get; set; } = "";
        public int CaseCheckListFieldIndex { get; set; }

        public CaseCheckListFieldType Type;
        public int CaseCheckListFieldRequired { get; set; }

        public object CaseCheckListFieldValue { get; set; }

        public CaseCheckListField() { }
        public CaseCheckListField(CaseCheckListField f)
        {
            CaseCheckListFieldId = f.CaseCheckListFieldId;
            CaseCheckListFieldTitle = f.CaseCheckListFieldTitle;
            CaseCheckListFieldIndex = f.CaseCheckListFieldIndex;
            CaseCheckListFieldRequired = f.CaseCheckListFieldRequired;
            // The value object is shared with the source, not cloned.
            CaseCheckListFieldValue = f.CaseCheckListFieldValue;
            Type = f.Type;
            data = f.data;
            ParseData();
        }
    }
}

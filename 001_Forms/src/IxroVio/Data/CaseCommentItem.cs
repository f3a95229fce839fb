using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace IxroVio.Data
{
    /// <summary>
    /// The comments of a case (its case_comment param: a JSON list of CaseCommentTextItem, or an old plain text
    /// taken as one comment), edited by CaseComLine; CollectionChanged tells the owner to save ToString()
    /// </summary>
    public class CaseCommentItem : ICaseCommentItem
    {
        public List<CaseCommentTextItem> Items = new List<CaseCommentTextItem>();

        public event EventHandler ItemAdded;
        public event EventHandler CollectionChanged;

        public CaseCommentItem(string data)
        {
            if (string.IsNullOrWhiteSpace(data))
                return;
            try
            {
                foreach (var j in JArray.Parse(data))
                    Items.Add(new CaseCommentTextItem(j));
            }
            catch (JsonReaderException)
            {
                Items.Add(new CaseCommentTextItem { text = data });
            }
        }

        /// <summary>
        /// A new comment of the signed-in user, now; returns it
        /// </summary>
        public CaseCommentTextItem AddItemFull(string text)
        {
            var item = new CaseCommentTextItem { text = text, date = DateTime.Now, user_id = SessionInfo.Instance.user_id };
            Items.Add(item);
            ItemAdded?.Invoke(this, EventArgs.Empty);
            CollectionChanged?.Invoke(this, EventArgs.Empty);
            return item;
        }

        public int AddItem(string text)
        {
            AddItemFull(text);
            return Items.Count - 1;
        }

        public void RemoveItem(int index)
        {
            if (index < 0 || index >= Items.Count)
                return;
            Items.RemoveAt(index);
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public void EditItem(int index, string text)
        {
            if (index < 0 || index >= Items.Count)
                return;
            Items[index].text = text;
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public void EditItemIsMitch(int index, bool sent)
        {
            if (index < 0 || index >= Items.Count)
                return;
            Items[index].isMitchSent = sent;
            CollectionChanged?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString() => JsonConvert.SerializeObject(Items);
    }
}

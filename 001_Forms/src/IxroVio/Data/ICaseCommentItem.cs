/*
 * Declares an indexed comment collection with add, edit and remove operations. AddItem returns an
 * int, and two events signal additions and other changes.
 */
using System;

namespace IxroVio.Data
{
  public interface  ICaseCommentItem
    {
        void RemoveItem(int index);       
        void EditItem(int index, string text);
        void EditItemIsMitch(int index, bool sent);
        int AddItem(string text);

        event EventHandler ItemAdded;
        event EventHandler CollectionChanged;
    }
}

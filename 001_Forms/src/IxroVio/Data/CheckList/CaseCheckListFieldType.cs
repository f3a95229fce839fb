/*
 * Value kinds a checklist field can hold, numbered 0 to 4.
 */
using System;

namespace IxroVio.Data.CheckList
{
    public enum CaseCheckListFieldType
    {
        Check = 0,

        Text = 1,

        Integer = 2,

        Double = 3,

        ImagePath = 4
    }
}

/*
 * Issue list sort keys, numbered 0 to 5.
 */
using System;

namespace IxroVio.Forms.Controls.mForms
{
    public enum IssueListSortType
    {
        Insurance = 0,
        Date = 1,
        Vehicle = 2,
        Ro = 3,
        Type = 4,
        COR = 5
    }
}

/*
 * Holds a CompareEstimate together with a DateTime in one settable object.
 */
using IxroVio.Data.EMS;
using System;

namespace IxroVio.Forms.Controls.ControlsVM
{
    public class CmpEstDataForCompare
    {
        public CompareEstimate compareEstimates { get; set; }
        public DateTime date { get; set; }
    }
}

/*
 * Numbers the kinds of update-queue entries for cases, invoices, payroll, notes, messages, calls
 * and other changes.
 */
namespace IxroVio.Data.UpdateQueue
{
    public enum QueueUpdateType
    {
        /// <summary>
        /// Unknown sits at 999, outside the 0 to 17 range the other members use.
        /// </summary>
        Unknown = 999,
        CaseUpdate = 0
        ,InvoiceUpdate = 1
        ,PayRollUpdate = 2
        ,CaseDelete = 3
        ,CaseAdded = 4
        ,InvoiceDelete = 5
        ,PayRollDelete = 6
        ,NoteUpdate = 7
        ,NoteDelete = 8
        ,PayPalReceived = 9
        ,EstMessageAdded = 10
        , EstMessageDeleted = 11
        , EstMessageUpdated = 12
        , EstLineRuleUpdated = 13,
        IncomingCall = 14,
        IntegrationError = 15,
        OrderChanged = 16,
        DFRViewUpdate = 17
    }
}

/*
 * Numbers a case's workflow statuses from 1 to 17. No member is 0, so the default WFStatus value
 * matches no name.
 */
namespace IxroVio.Data
{
    public enum WFStatus
    {
        Drop_Off = 1,
        Disassembly = 2,
        Estimating = 3,
        Body = 4,
        Paint = 5,
        Assemply = 6,
        QI = 7,
        Detail = 8,
        Waiting_for_shop_issues = 9,
        Waiting_for_Est_assignment = 10,
        Waiting_for_Painter_assignment = 11,
        Waiting_for_sublet_labor = 12,
        Waiting_for_Ins_Comp_evaluation = 13,
        Waiting_for_Parts = 14,
        Completed = 15,
        CSR = 16,
        Picked_Up = 17
    }
}

/*
 * Role actions, numbered 1 to 4 with no 0.
 */
namespace IxroVio.Data
{
    public enum RoleActionsTypes { SHOW_CASE_TABS = 1, SHOW_ALL_BUCKETS = 2, SHOW_CUSTOMER_MSGS = 3 , ADD_DEL_PAYMENTS = 4}
}

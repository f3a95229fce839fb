namespace IxroVio.Data
{
    /// <summary>
    /// The kinds of a case's history record (StatUSHistory.type below 1000: DefaultData.h_stat):
    /// 1 a status move, 2/3 an estimator/body tech assigned, 5 a task (as FeedItem reads them), 51 parts moved
    /// to another case (CaseFlowPartRow.SetTransfered)
    /// </summary>
    public enum ActionTypes
    {
        STATUS1 = 1,
        ASSIGN_ESTIMATOR = 2,
        ASSIGN_BODYTECH = 3,
        ASSIGN_PAINTER = 4,
        TASK = 5,
        TASK_CLOSED = 6,
        ASSIGN_AUDITOR = 7,
        ASSIGN_EMPLOYEE = 8,
        REPAIR_ORDER = 9,
        DELETE = 10,
        PARTS_TRANSFER = 51
    }

    /// <summary>
    /// A user's acknowledgement of a history record (type 1000 and up: DefaultData.knw_stat): 1000 + the action's type
    /// (a task acknowledged: ACK_TASK_CLOSED; a received part (TASK_CLOSED) acknowledged: ACK_TASK_RECEIVED)
    /// </summary>
    public enum ActionCallbackTypes
    {
        ACK_STATUS1 = 1000 + (int)ActionTypes.STATUS1,
        ACK_ASSIGN_ESTIMATOR = 1000 + (int)ActionTypes.ASSIGN_ESTIMATOR,
        ACK_ASSIGN_BODYTECH = 1000 + (int)ActionTypes.ASSIGN_BODYTECH,
        ACK_ASSIGN_PAINTER = 1000 + (int)ActionTypes.ASSIGN_PAINTER,
        ACK_TASK_CLOSED = 1000 + (int)ActionTypes.TASK,
        ACK_TASK_RECEIVED = 1000 + (int)ActionTypes.TASK_CLOSED
    }
}

/*
 * Numbers the main menu buttons from Workflow at 0 to WHOUSE at 8.
 */
using System.Collections.Generic;

namespace IxroVio.Forms
{
    public enum MenuButtons
    {

        Workflow = 0,
        List = 1,
        Feed = 2 ,
        Metrics = 3,
        Settings = 4,
        UserPopUp = 5,
        MenuTools = 6,
        SCHEDULE = 7,
        WHOUSE = 8,

    }
}

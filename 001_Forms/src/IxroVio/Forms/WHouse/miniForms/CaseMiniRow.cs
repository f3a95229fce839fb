using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// A case's row in MiniCaseListWindow: the case card (ColItem) under that name. Opened to pick a case
    /// (isEvent), a double click raises the window's event with the case (ChooseCase when none was given)
    /// </summary>
    public class CaseMiniRow : ColItem
    {
        public CaseMiniRow(WFItem env) : base(env)
        {
        }

        public CaseMiniRow(WFItem env, bool isEvent, Events evnt) : base(env)
        {
            if (isEvent)
                IClick = (s, d) => WFEventManager.Event(this, evnt == Events.Unknown ? Events.ChooseCase : evnt, this.env);
        }
    }
}

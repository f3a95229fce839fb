using IxroVio.Data;
using IxroVio.Data.EventData;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxroVio.EvenManager
{
    /// <summary>
    /// Saves on the server the changes that the screens have already shown (a case moved to a bucket, a person put
    /// on a case): AddEvent queues one and returns at once; one worker saves each, in the order they came, once
    /// WFSettings.ChangeDelay milliseconds have passed since it was made (at once when the delay is off).
    /// </summary>
    public class DelayManager
    {
        private static DelayManager _instance;
        public static DelayManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DelayManager();
                }
                return _instance;
            }
        }

        private readonly Queue<(DateTime due, DelayChangeInfo info)> queue = new Queue<(DateTime, DelayChangeInfo)>();
        private readonly object gate = new object();
        private bool running;

        public void AddEvent(DelayChangeInfo info)
        {
            lock (gate)
            {
                int delay = WFSettings.Instance.DelayOn ? WFSettings.Instance.ChangeDelay : 0;
                queue.Enqueue((DateTime.Now.AddMilliseconds(delay), info));
                if (running)
                    return;
                running = true;
            }
            Task.Run(Work);
        }

        private async Task Work()
        {
            while (true)
            {
                (DateTime due, DelayChangeInfo info) next;
                lock (gate)
                {
                    if (queue.Count == 0)
                    {
                        running = false;
                        return;
                    }
                    next = queue.Dequeue();
                }
                TimeSpan wait = next.due - DateTime.Now;
                if (wait > TimeSpan.Zero)
                    await Task.Delay(wait);
                try
                {
                    if (next.info.Type == ChangeType.Assigenment)
                        await SaveAssignment(next.info);
                    else if (next.info.Type == ChangeType.Status)
                        await SaveStatus(next.info);
                }
                catch (Exception e)
                {
                    Logger.LightSave(e);
                }
            }
        }

        // the case's status through the case edit, which the server keeps in the status history
        private static Task<bool> SaveStatus(DelayChangeInfo c)
        {
            var edit = new EditData();
            edit.SetField("wf_status", c.Status.ToString());
            edit.SetField("act_user", SessionInfo.Instance.user_id.ToString());
            return DataReader.SaveEditData(c.env_id, edit);
        }

        // the case's list of that person type, with the person already on it
        private static Task<bool> SaveAssignment(DelayChangeInfo c)
        {
            return DataReader.SetBtEst(c.PType, c.Env, c.Pid, 1);
        }
    }
}

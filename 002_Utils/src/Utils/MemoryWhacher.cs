/*
 * Polls a request file every two seconds on a Windows Forms timer, passes each request to a
 * QBdataReaded, and writes the encoded reply to a response file. Each tick also stamps the current
 * time into an online file. A file longer than five characters counts as pending: the request file
 * is overwritten with "1" once read, and a reply waits for the response file to drop to five
 * characters or fewer. After more than fifty ticks without a request, the online file is cleared
 * and the application exits.
 */
using QBProxyApp.QuickBooks;
using System;
using System.Threading;
using System.Windows.Forms;

namespace QBProxyApp
{
    public class MemoryWhacher
    {
        private QBdataReaded QBReader;
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Set for the duration of a tick; a tick that finds it set does nothing.
        /// </summary>
        bool isTimerwork = false;

        /// <summary>
        /// Ticks since the last pending request; at 2000 ms per tick, more than 50 means about 100
        /// seconds without one.
        /// </summary>
        int countNonReq = 0;

        public MemoryWhacher(QBdataReaded qBReader)
        {
            QBReader = qBReader;
            timer.Interval = 2000;
            timer.Tick += new EventHandler(TimerTick);
            timer.Enabled = true;
            timer.Start();
        }

        private void TimerTick(Object sender, EventArgs e)
        {
            if (isTimerwork)
                return;

            isTimerwork = true;

            if (!string.IsNullOrEmpty(QBProxySetting.Instance.QBOnlineFile))
            {
                MemoryReader.Write(System.DateTime.Now.ToString(), QBProxySetting.Instance.QBOnlineFile);
            }

            if (!string.IsNullOrEmpty(QBProxySetting.Instance.QBReqFile))
            {
                ReadRequests();
            }
            countNonReq++;

            isTimerwork = false;
        }

        public void ReadRequests()
        {
            if (MemoryReader.CheckLength(QBProxySetting.Instance.QBReqFile) > 5)
            {
                countNonReq = 0;
                string msg = MemoryReader.Read(QBProxySetting.Instance.QBReqFile);
                // Checked again on the text itself because Read returns an empty string on
                // failure.
                if (msg.Length > 5)
                {
                    QBMessage qbmsg = new QBMessage(msg);
                    // Writing "1" (length 1) marks the request as consumed, so later ticks see a
                    // length of 5 or less and skip it.
                    MemoryReader.Write("1", QBProxySetting.Instance.QBReqFile);
                    ProcessMessage(qbmsg);
                }
            }

            if (countNonReq > 50)
            {
                MemoryReader.Write("", QBProxySetting.Instance.QBOnlineFile);
                Console.WriteLine("COunt QB Prox to Exit");
                Application.Exit();
            }
        }
        /// <summary>
        /// Types 1, 2 and 3 each get a reply that keeps the incoming guid; any other type gets no
        /// reply.
        /// </summary>
        public void ProcessMessage(QBMessage msg)
        {
            try
            {
                if (msg.type == 1) // ConnectionBegin
                {
                    msg.XML = QBReader.IsConnect(msg.appId, msg.appName).ToString();
                    WriteResponse(msg);
                }
                if (msg.type == 3) // ConnectionEnd: each request opens its own session, nothing stays open; answered so the sender stops waiting
                    WriteResponse(msg);
                // Type 2 carries a qbXML request, and the result replaces XML in the same message
                // before it is sent back.
                if (msg.type == 2)
                {
                    Console.WriteLine("PROCESS MSG: " + msg.XML);
                    msg.XML = QBReader.ProcessRequest(msg.XML, msg.appId, msg.appName);
                    WriteResponse(msg);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public bool WriteResponse(QBMessage msg)
        {
            bool outMsg = false;
            try
            {
                int count = 0;
                // Waits one second per check while an earlier response is still pending; after 21
                // checks it gives up and returns false.
                while (MemoryReader.CheckLength(QBProxySetting.Instance.QBResFile) > 5)
                {
                    Thread.Sleep(1000);
                    count++;
                    if (count > 20)
                        break;
                }

                if (count > 20)
                    return false;

                if (!MemoryReader.Write(msg.ToHashString(), QBProxySetting.Instance.QBResFile))
                    return false;
                Console.WriteLine("Write QB Respone\r\n" + msg.XML);
                return true;
            }
            catch (Exception ex)
            {
                
            }
            return outMsg;
        }
    }
}

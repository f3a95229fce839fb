namespace IxroVio.Connection
{

    public class AsterManager
    {
        public AsterManager()
        {
            Aster = new AsterClass();
            cancellation = new System.Threading.CancellationToken();
        }

        public void Start()
        {
            try
            {
                Stop();
            }
            catch
            { }

            if (Data.WFSettings.Instance.AsteriskInfo.Connecting)
            {
                System.Threading.Tasks.Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(20000);
                    Aster.APP(Data.WFSettings.Instance.AsteriskInfo.ip, Data.WFSettings.Instance.AsteriskInfo.login,
                        Data.WFSettings.Instance.AsteriskInfo.pass, Data.WFSettings.Instance.AsteriskInfo.port);
                }, cancellation);
            }

        }

        public void Stop()
        {
            cancellation.ThrowIfCancellationRequested();
            Aster.StopSocket();
        }

        public AsterClass Aster;

        System.Threading.CancellationToken cancellation;
    }
}

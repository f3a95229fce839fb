namespace IxroVio.Connection
{

    public class AsterManager
    {
        public AsterManager()
        {
            Aster = new AsterClass();
            cancellationSource = new System.Threading.CancellationTokenSource();
            cancellation = cancellationSource.Token;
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
                var token = cancellation;
                System.Threading.Tasks.Task.Run(() =>
                {
                    if (token.WaitHandle.WaitOne(20000))
                        return;
                    Aster.APP(Data.WFSettings.Instance.AsteriskInfo.ip, Data.WFSettings.Instance.AsteriskInfo.login,
                        Data.WFSettings.Instance.AsteriskInfo.pass, Data.WFSettings.Instance.AsteriskInfo.port);
                }, token);
            }

        }

        public void Stop()
        {
            cancellation.ThrowIfCancellationRequested();
            cancellationSource.Cancel();
            cancellationSource = new System.Threading.CancellationTokenSource();
            cancellation = cancellationSource.Token;
            Aster.StopSocket();
        }

        public AsterClass Aster;

        System.Threading.CancellationToken cancellation;

        System.Threading.CancellationTokenSource cancellationSource;
    }
}

using IxroVio.QBooksConnect;

namespace IxroVio.Data.QBData
{
    public class QBCheck : QBCheckInfo
    {
        public override QBCheckInfo QBNew() => new QBCheck();
    }

    public class QBCheckLine : QBCheckLineInfo
    {
        public override QBCheckLineInfo QBNew() => new QBCheckLine();
    }
}

/*
 * Checklist kinds: from a bucket, to a bucket, or picture.
 */
namespace IxroVio.Data.CheckList
{
    public enum CaseCheckListType
    {
        FromBucket = 0,

        ToBucket = 1,

        Picture = 2
    }
}

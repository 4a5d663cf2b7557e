/*
 * A result wrapping a data list that is created empty and so is non-null after construction.
 */
namespace Tekla.DataSharing.Facade
{
    public class DataListResult : Result, IDataListResult
    {
        internal DataListResult()
        {
            DataList = new DataList();
        }

        public IDataList DataList { get; internal set; }
    }
}

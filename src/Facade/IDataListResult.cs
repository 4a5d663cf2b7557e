namespace Tekla.DataSharing.Facade
{
    /// <summary>
    /// Interface for tasks returning a list of Datas.
    /// </summary>
    /// <seealso cref="DataSharing.Facade.IResult" />
    public interface IDataListResult : IResult
    {
        /// <summary>
        /// Gets the list of Datas.
        /// </summary>
        IDataList DataList { get; }
    }
}

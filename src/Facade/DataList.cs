namespace Tekla.DataSharing.Facade
{
    using System.Collections.Generic;
    using DataTransfer;

    /// <summary>
    /// A list of data instances that is returned from a lookup in the Data Sharing Service.
    /// </summary>
    public class DataList : List<Data>, IDataList
    {
        //
        // NOTE: A developer should never create an instance of this class directly. Instead, call an API method that
        // returns one of these lists.
        //
        internal DataList()
        {                                    
        }

        internal DataList(IUploadQueryResult queryResult)
        {
            // An upload lookup yields a single data item, so the list always starts with exactly
            // one entry; its users are passed so the factory can resolve the user references the
            // item holds.
            Add(DtToDsTypesFactory.CreateData(queryResult.Data, queryResult.Users));
        }

        internal DataList(IDownloadQueryResult queryResult)
        {
            // A download lookup also carries one data item, so this list holds exactly one entry,
            // while the matching version list may hold several.
            Add(DtToDsTypesFactory.CreateData(queryResult.Data, queryResult.Users));
        }

        /// <summary>
        /// Appends the specified <paramref name="queryResult"/> on this instance.
        /// </summary>
        /// <param name="queryResult">An instance of <see cref="IListDataQueryResult"/> containing the new data.</param>
        public void Append(IListDataQueryResult queryResult)
        {
            // Items are added in the order the result lists them, after any entries already
            // present; nothing is deduplicated, so appending the same result twice gives
            // duplicates.
            foreach (var data in queryResult.DataList)
            {
                Add(DtToDsTypesFactory.CreateData(data, queryResult.Users));
            }
        }

        /// <summary>
        /// Appends the specified <paramref name="dataList"/> on this instance.
        /// </summary>
        /// <param name="dataList">List of <see cref="DataTransfer.Data"/> instances.</param>
        /// <param name="users">A dictionary of Guids and users ref by the data items. The Guid is the users unique identifier.</param>
        public void Append(List<DataTransfer.Data> dataList, IDictionary<System.Guid, DataTransfer.User> users)
        {
            foreach (var data in dataList)
            {
                // Every item is resolved against the same users dictionary, which must cover the
                // users referenced by all items in the list.
                Add(DtToDsTypesFactory.CreateData(data, users));
            }
        }
    }
}

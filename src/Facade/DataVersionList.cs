namespace Tekla.DataSharing.Facade
{
    using System.Collections.Generic;
    using DataTransfer;

    /// <summary>
    /// A read-only list of data versions.
    /// </summary>
    public class DataVersionList : List<IDataVersion>, IDataVersionList
    {
        internal DataVersionList()
        {                                    
        }

        internal DataVersionList(IUploadQueryResult queryResult)
        {
            // An upload produces one new version, so this list always holds a single entry.
            Add(DtToDsTypesFactory.CreateDataVersion(queryResult.DataVersion, queryResult.Users));
        }

        internal DataVersionList(IDownloadQueryResult queryResult)
        {
            // A download can return several versions; they keep the order of the result, and an
            // empty result gives an empty list.
            foreach (var dt in queryResult.DataVersions)
            {
                Add(DtToDsTypesFactory.CreateDataVersion(dt, queryResult.Users));
            }                        
        }

        /// <summary>
        /// Appends the specified <paramref name="queryResult"/> on this instance.
        /// </summary>
        /// <param name="queryResult">An instance of <see cref="IListDataVersionsQueryResult"/> containing the new data.</param>
        public void Append(IListDataVersionsQueryResult queryResult)
        {
            // New versions go after existing ones without deduplication, so paging through results
            // in order keeps the overall ordering.
            foreach (var dt in queryResult.DataVersionList)
            {
                Add(DtToDsTypesFactory.CreateDataVersion(dt, queryResult.Users));
            }            
        }                                       
    }
}

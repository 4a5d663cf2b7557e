/*
 * Query that names one data item, either by a whole Data object or by its id alone; Query checks
 * the command and the query id.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public class DataQuery : Query, IDataQuery
    {
        public DataQuery()
        {
        }
        
        public DataQuery(string command, Data data, Guid id) : base(command, id)
        {
            if(data == null) { throw new ArgumentNullException("data"); }

            Data = data;
            // DataId is copied from data.Id so that the two properties agree whenever a Data
            // object is sent.
            DataId = data.Id;
        }

        public DataQuery(string command, Guid dataId, Guid id) : base(command, id)
        {
            if(dataId == Guid.Empty) { throw new ArgumentNullException("dataId"); }

            Data = null;
            DataId = dataId;
        }

        public Data Data { get; set; }
        public Guid DataId { get; set; }
    }
}

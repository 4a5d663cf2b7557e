/*
 * Abstract base for paged queries that adds Skip, Take and a TagFilter starting as an empty
 * string.
 */
using System;

namespace Tekla.DataSharing.DataTransfer
{
    public abstract class ListQuery : Query, IListQuery
    {
        protected ListQuery()
        {
            TagFilter = string.Empty;
        }
        
        protected ListQuery(string command, int skip, int take, Guid id) : base(command, id)
        {
            // Zero is accepted for both values and only negatives fail; for example, skip -1
            // throws before anything is assigned. The parameterless constructor does no checks.
            if(skip < 0) { throw new ArgumentException("Negative skip value."); }
            if(take < 0) { throw new ArgumentException("Negative take value."); }

            TagFilter = string.Empty;
            Skip = skip;
            Take = take;
        }

        public string TagFilter { get; set; }
        public int Skip { get; set; }
        public int Take { get; set; }
    }
}

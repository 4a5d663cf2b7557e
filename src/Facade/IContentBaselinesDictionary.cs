/*
 * Maps a Guid to a string-to-string dictionary and adds no members.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.Facade
{
    public interface IContentBaselinesDictionary : IDictionary<Guid, IDictionary<string, string>>
    {
    }
}

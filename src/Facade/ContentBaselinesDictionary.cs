/*
 * Maps a Guid to a string-to-string dictionary. DownloadResult keys it by data version id.
 */
using System;
using System.Collections.Generic;

namespace Tekla.DataSharing.Facade
{
    public class ContentBaselinesDictionary : Dictionary<Guid, IDictionary<string, string>>, IContentBaselinesDictionary
    {
    }
}

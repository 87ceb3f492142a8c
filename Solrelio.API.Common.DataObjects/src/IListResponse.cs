/*
 * Lets a response expose its list of items alongside a total count that can be set.
 */
using System.Collections.Generic;

namespace Solrelio.API.Common.DataObjects
{
    public interface IListResponse< TDataObject >
    {
        IList< TDataObject > Items { get; }

        int TotalCount { get; set; }
    }
}

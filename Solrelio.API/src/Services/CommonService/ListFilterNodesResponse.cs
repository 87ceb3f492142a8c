/*
 * Response holding filter nodes; Items returns the FilterNodes list itself, so code working on the
 * base list type sees the same items.
 */
using System.Collections.Generic;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Common;

namespace Solrelio.API.Services.CommonService
{
    public class ListFilterNodesResponse : ApiListResponse<FilterNodeDataObject>
    {
        public override IList<FilterNodeDataObject> Items => FilterNodes;
        public IList<FilterNodeDataObject> FilterNodes { get; set; }
    }
}

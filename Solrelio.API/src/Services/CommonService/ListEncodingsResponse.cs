/*
 * Response holding encodings; Items returns the Encodings list itself, so code working on the base
 * list type sees the same items.
 */
using System.Collections.Generic;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Common;

namespace Solrelio.API.Services.CommonService
{
    public class ListEncodingsResponse : ApiListResponse<EncodingDataObject>
    {
        public override IList<EncodingDataObject> Items => Encodings;
        public IList<EncodingDataObject> Encodings { get; set; }
    }
}

/*
 * Response holding meta-info items; Items returns the MetaInfo list itself, so code working on the
 * base list type sees the same items.
 */
using System.Collections.Generic;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Fonts;

namespace Solrelio.API.Services.FontService
{
    public class ListMetaInfoResponse : ApiListResponse<MetaInfoItemDataObject>
    {
        public override IList<MetaInfoItemDataObject> Items => MetaInfo;
        public IList<MetaInfoItemDataObject> MetaInfo { get; set; }
    }
}

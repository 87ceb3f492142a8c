/*
 * Response holding promo banners; Items returns the PromoBanners list itself, so code working on
 * the base list type sees the same items.
 */
using System.Collections.Generic;
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Common;

namespace Solrelio.API.Services.CommonService
{
    public class ListPromoBannersResponse : ApiListResponse<PromoBannerDataObject>
    {
        public override IList<PromoBannerDataObject> Items => PromoBanners;
        public IList<PromoBannerDataObject> PromoBanners { get; set; }
    }
}

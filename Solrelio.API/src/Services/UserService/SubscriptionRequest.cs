/*
 * Builds subscription requests whose payload is a loose dictionary serialized under the
 * "userUmbrellaItem" key. Every factory starts from CreateCommonRequest, which stores the font
 * family ID and, when given, the font ID. Each factory then adds one nested dictionary under
 * "userWebfont", "userSubscription" or "trialUserSubscription". Boolean flags are sent as 0 or 1
 * through BoolToInt. Optional flags left null are omitted rather than sent as 0.
 */
using Solrelio.API.Common.DataObjects;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Solrelio.API.Services.UserService
{
  public class SubscriptionRequest : ApiRequest
  {
    /// <summary>
    /// Keys inside this dictionary are written exactly as stored, for example "fontFamilyID", so
    /// their spelling must match what the server reads.
    /// </summary>
    [JsonProperty(PropertyName = "userUmbrellaItem")]
    public Dictionary<string, object> RequestData { get; set; }

    public static SubscriptionRequest CreateRentalRequest(string fontFamilyId, string fontId = null, bool? isTrial = false,
    bool? isAutoRenew = null, string[] sharingEmails = null)
    {
      // Only an explicit true selects the trial path, which requires fontId and throws without it.
      // False or null builds a rental request, passing isAutoRenew and sharingEmails and leaving
      // isAutoUpgrade unset.
      return isTrial == true
        ? CreateTrialSubscriptionRequest(fontFamilyId, fontId)
        : CreateRentalSubscriptionRequest(fontFamilyId, fontId, isAutoRenew, sharingEmails: sharingEmails);
    }

    public static SubscriptionRequest CreateWebFontRequest(string fontFamilyId, string fontId = null, bool? isAutoUpgrade = null)
    {
      var request = CreateCommonRequest(fontFamilyId, fontId);

      var webFontRequestDataContainer = new Dictionary<string, object> {{"userWebfont", new Dictionary<string, object>()}};
      var webFontRequestData = (Dictionary<string, object>) webFontRequestDataContainer["userWebfont"];

      // A null isAutoUpgrade leaves the key out entirely; true sends 1 and false sends 0.
      if (isAutoUpgrade != null) webFontRequestData["autoUpgrade"] = BoolToInt(isAutoUpgrade);

      // Only the inner dictionary is stored, so "userWebfont" maps to {"autoUpgrade": 0 or 1}, or
      // to an empty dictionary when isAutoUpgrade is null.
      request.RequestData["userWebfont"] = webFontRequestData;

      return request;
    }

    public static SubscriptionRequest CreateRentalSubscriptionRequest(string fontFamilyId, string fontId = null,
      bool? isAutoRenew = null, bool? isAutoUpgrade = null, string[] sharingEmails = null)
    {
      var request = CreateCommonRequest(fontFamilyId, fontId);

      var rentalRequestDataContainer = new Dictionary<string, object> { { "userSubscription", new Dictionary<string, object>() } };
      var rentalRequestData = (Dictionary<string, object>) rentalRequestDataContainer["userSubscription"];

      // Example: isAutoRenew false with no emails yields "userSubscription" {"autoRenew": 0}; all
      // nulls yield an empty dictionary.
      if (isAutoRenew != null) rentalRequestData["autoRenew"] = BoolToInt(isAutoRenew);
      if (sharingEmails != null) rentalRequestData["sharingEmails"] = sharingEmails;

      request.RequestData["userSubscription"] = rentalRequestData;

      return request;
    }

    /// <summary>
    /// Unlike the rental builder, this requires fontId; a null in either ID throws
    /// ArgumentNullException before anything is built.
    /// </summary>
    public static SubscriptionRequest CreateTrialSubscriptionRequest(string fontFamilyId, string fontId)
    {
      var request = CreateCommonRequest(fontFamilyId ?? throw new ArgumentNullException(nameof(fontFamilyId)),
        fontId ?? throw new ArgumentNullException(nameof(fontId)));
      // The trial flag is always 1, and no auto-renew or sharing options are added.
      request.RequestData["userSubscription"] = new Dictionary<string, object> {{"trial", BoolToInt(true)}};

      return request;
    }

    public static SubscriptionRequest CreateWebFontRemoveRequest(string fontFamilyId, string fontId)
    {
      var request = CreateCommonRequest(fontFamilyId ?? throw new ArgumentNullException(nameof(fontFamilyId)),
        fontId ?? throw new ArgumentNullException(nameof(fontId)));
      // The Deleted record state marks the web font for removal, the same value the domain delete
      // request uses.
      request.RequestData["userWebfont"] = new Dictionary<string, object> {{"recordState", (int) DataObjectBase.RecordStates.Deleted}};

      return request;
    }

    /// <summary>
    /// Sends only the autoUpgrade flag under "userWebfont", as 1 or 0, and requires both IDs.
    /// </summary>
    public static SubscriptionRequest CreateWebFontAutoUpgradeRequest(string fontFamilyId, string fontId, bool isAutoUpgrade)
    {
      var request = CreateCommonRequest(fontFamilyId ?? throw new ArgumentNullException(nameof(fontFamilyId)),
        fontId ?? throw new ArgumentNullException(nameof(fontId)));
      request.RequestData["userWebfont"] = new Dictionary<string, object> {{"autoUpgrade", BoolToInt(isAutoUpgrade)}};

      return request;
    }

    /// <summary>
    /// Requires both IDs and puts the record state under "trialUserSubscription" rather than
    /// "userSubscription".
    /// </summary>
    public static SubscriptionRequest CreateDeleteTrialSubscriptionRequest(string fontFamilyId, string fontId)
    {
      var request = CreateCommonRequest(fontFamilyId ?? throw new ArgumentNullException(nameof(fontFamilyId)),
        fontId ?? throw new ArgumentNullException(nameof(fontId)));
      request.RequestData["trialUserSubscription"] = new Dictionary<string, object> {{"recordState", 3}};

      return request;
    }

    /// <summary>
    /// Throws ArgumentNullException for a null family ID, so every factory rejects it, including
    /// those that don't check it themselves.
    /// </summary>
    private static SubscriptionRequest CreateCommonRequest(string fontFamilyId, string fontId = null)
    {
      var request = new SubscriptionRequest
      {
        RequestData = new Dictionary<string, object>
        {
          {"fontFamilyID", fontFamilyId ?? throw new ArgumentNullException(nameof(fontFamilyId))}
        }
      };
      // A null fontId omits the "fontID" key instead of storing a null value.
      if (fontId != null) request.RequestData["fontID"] = fontId;

      return request;
    }

    /// <summary>
    /// Null counts as false, so BoolToInt(null) returns 0; callers check for null first when the
    /// key should be omitted.
    /// </summary>
    private static int BoolToInt(bool? value)
    {
      return (value ?? false) ? 1 : 0;
    }
  }
}

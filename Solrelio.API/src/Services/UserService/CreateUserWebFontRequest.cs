/*
 * Request that wraps a font ID in a user umbrella item carrying a web font subscription with an
 * auto-upgrade flag.
 */
using Solrelio.API.Common.DataObjects;
using Solrelio.API.Common.DataObjects.Users;

namespace Solrelio.API.Services.UserService
{
  public sealed class CreateUserWebFontRequest : ApiRequest
  {
    public UserUmbrellaItemDataObject UserUmbrellaItem { get; set; }

    public CreateUserWebFontRequest(string fontId, bool isAutoUpgrade = false)
    {
      // The flag is sent as an integer: true becomes 1, and the default false becomes 0.
      UserUmbrellaItem = new UserUmbrellaItemDataObject
      {
        FontId = fontId,
        WebFontSubscription = new UserSubscriptionDataObject
        {
          FlagAutoUpgrade = isAutoUpgrade ? 1 : 0
        }
      };
    }
  }
}

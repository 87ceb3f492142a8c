/*
 * The channels on which SharingService.Share dispatches.
 */
namespace Solrelio.Services.Sharing
{
    public enum ShareTypes
    {
        Facebook,
        Twitter,
        Link,
        Email
    }
}

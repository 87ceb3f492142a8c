/*
 * Lists the numeric error codes an API call can report. Every value is set explicitly, so the
 * declaration order does not decide any number, and reordering members is harmless. Renumbering
 * them is not. The codes fall into groups: -1 for unknown, 400 and 404 as HTTP status codes, 1000
 * to 1053 for general and web-font errors, then 1063, trials at 1091 to 1094, and payments at 1100
 * to 1111. Tokens and intents take 1201 to 1210, though they are declared last. Foundry API errors
 * use 2001 to 2003, and service errors use 5000 and 5001. Numbers in the gaps, such as 1060, have
 * no name, yet casting them to this enum still succeeds.
 */
namespace Solrelio.API.Common.Support
{
    public enum ApiCallErrors
    {
        UnknownError = -1,
        HttpBadRequest = 400,
        HttpNotFound = 404,
        InternalJsonRendering = 1000,
        InvalidEmail = 1001,
        UserWithEmailNotFound = 1002,
        UserIncorrectPassword = 1003,
        InvalidOutputLevel = 1004,
        EntityNotExists = 1005,
        AuthorisationFailed = 1006,
        BadToken = 1007,
        TokenExpired = 1008,
        BadHttpMethod = 1009,
        JsonBodyParamNotFound = 1010,
        BodyParamEmpty = 1011,
        MissingIdInUrl = 1012,
        UnspecifiedApiError = 1013,
        UnrecognisedUser = 1014,
        UserSubscriptionAlreadyExists = 1015,
        InvalidSubscriptionParameters = 1016,
        FontActionNotExists = 1017,
        DownloadNotAllowed = 1018,
        InvalidTypeSpecification = 1019,
        FileNotFound = 1020,
        YourSubscriptionAlreadyExists = 1021,
        UserUnknown = 1022,
        FontAlreadyShared = 1023,
        FontIncludedInSharedFamily = 1024,
        StyleCurrentlyRentedInFamily = 1025,
        InternalNoFontsInFamily = 1026,
        LoggedInOnAnotherDevice = 1027,
        DeviceIdentifierEmpty = 1028,
        FontAlreadySharedByUser = 1029,
        UserWillBeRemovedOnAutoRenew = 1030,
        FontCurrentlyRentedInFamily = 1031,
        AccountNotActivated = 1032,
        PasswordSentToEmail = 1033,
        BadIdentifierInUrl = 1034,
        FontNotAvailable = 1035,
        UpgradePriceReducedAlreadyRented = 1036,
        FontAlreadySharingWithUser = 1037,
        ActivationEmailSent = 1038,
        AllStylesAlreadyRented = 1039,
        WebfontsDomainExists = 1040,
        WebfontsSubscriptionNotFound = 1041,
        WebfontsNoActiveSubscription = 1042,
        WebfontItemAlreadyCreated = 1043,
        WebfontNoActiveSubscriptionSpecific = 1044,
        WebfontTrialsLeftForToday = 1045,
        WebfontIncludedPageviews = 1046,
        WebfontIncreasePageviews = 1047,
        WebfontAutoUpgradingPageviews = 1048,
        WebfontInvalidDomain = 1049,
        WebfontCannotUpgradeTrial = 1050,
        WebfontCannotChangeDomainName = 1051,
        WebfontNoWebfontsInFont = 1052,
        WebfontPageviewWillNotChange = 1053,
        UserCollectionWrongHash = 1063,
        TrialDuplicateOrder = 1091,
        TrialMontlyLimitExceeded = 1092,
        TrialDailyLimitExceeded = 1093,
        TrialNotPossible = 1094,
        PaymentCardInfoMissing = 1100,
        PaymentCardInfoIncorrect = 1101,
        PaymentCardInvalid = 1102,
        PaymentCardBillingAddressMissing = 1103,
        PaymentSepaInfoMissing = 1104,
        PaymentSepaIbanIncorrect = 1105,
        PaymentPaypalInfoMissing = 1106,
        PaymentPaypalIncorrectPayment = 1107,
        PaymentIncorrectVatNumberSpecific = 1110,
        PaymentIncorrectVatNumber = 1111,
        FoundryApiBadApiKey = 2001,
        FoundryApiBadSecretKey = 2002,
        FoundryApiBadMonthFormat = 2003,
        ServiceDeprecated = 5000,
        ServiceSoftwareNeedsUpdate = 5001,
        /// <summary>
        /// Declared after the 5000 codes, yet numbered 1201 to 1210, so sorting members by value
        /// does not follow this list.
        /// </summary>
        AttributeNotFound = 1201,
        GrantTypeNotFound = 1202,
        AccessTokenMissing = 1203,
        BadAccessToken = 1204,
        AccessTokenExpired = 1205,
        InvalidRefreshToken = 1206,
        RefreshTokenNotFound = 1207,
        InvalidIntentSpecification = 1208,
        NoUserSubscriptionInUmbrella = 1209,
        NoIntentHandlerForIntent = 1210
    }
}

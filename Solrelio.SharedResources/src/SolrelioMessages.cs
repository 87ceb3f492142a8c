/*
 * Fixed English texts for API, connection and rental errors, each a static read-only property that
 * returns a constant. Three of them come as Title and Message pairs.
 */
namespace Solrelio.SharedResources
{
    /// <summary>
    /// Error texts shown to the user.
    /// </summary>
    public static class SolrelioMessages
    {
        public static string ApiErrorInvalidApiCall404 => "The requested content could not be found. Please try again later.";

        public static string ApiErrorCollectionWrongHashTitle => "Collection Unavailable";

        public static string ApiErrorCollectionWrongHashMessage => "This collection link is invalid or no longer shared. Please ask its owner for a new link.";

        public static string ApiErrorUnknown => "An unknown error occurred while communicating with the server. Please try again later.";

        public static string ErrorNotConnectedTitle => "Not Connected";

        public static string ErrorNotConnectedMessage => "Unable to connect to the server. Please check your internet connection and try again.";

        /// <summary>
        /// Unlike ErrorNotConnectedMessage, it asks the user to restart the application rather than
        /// try again.
        /// </summary>
        public static string FatalNotConnectedMessage => "Unable to connect to the server. Please check your internet connection and restart the application.";

        public static string UnknownRentalErrorTitle => "Rental Error";

        public static string UnknownRentalErrorMessage => "The rental could not be completed. Please try again later.";
    }
}

/*
 * Holds a user model and copies a user data object into it, returning null for a null input.
 */
using Solrelio.API.Common.DataObjects.Users;

namespace Solrelio.Data.Common.Models.User
{
    //-------------------------------------------------------------------------

    public class User : ModelBase
    {
        //---------------------------------------------------------------------

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string DisplayName { get; set; }

        //---------------------------------------------------------------------

        public static User CreateFromDataObject(UserDataObject dataObject)
        {
            if (dataObject == null)
                return null;

            // DisplayName is copied as given, not built from FirstName and LastName.
            // UserSubscription and UserUmbrellaItem also use this factory for nested users, so
            // their user fields are null whenever the nested data is null.
            return new User
            {
                Id = dataObject.Id,
                RecordState = dataObject.RecordState,

                Email = dataObject.Email,
                FirstName = dataObject.FirstName,
                LastName = dataObject.LastName,
                DisplayName = dataObject.DisplayName
            };
        }

        public override string ToString()
        {
            return base.ToString() + ", " + 
                   $"{nameof(Email)}: {Email}, {nameof(FirstName)}: {FirstName}, {nameof(LastName)}: {LastName}";
        }
    }
}

/*
 * User details held by an authentication session, copied from an API user data object or filled in
 * directly.
 */
using Solrelio.API;
using Solrelio.API.Common.DataObjects.Users;

namespace Solrelio.Auth.Models
{
    public class UserModel
    {
        #region Properties

        public string Id { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        /// <summary>
        /// Always puts a space between the parts: FirstName "Ann" with LastName null gives "Ann ",
        /// because a null string joins as empty.
        /// </summary>
        public string Name => FirstName + " " + LastName;

        #endregion

        /// <summary>
        /// A null data object gives a model whose fields are all null, rather than null or an
        /// exception.
        /// </summary>
        public static UserModel CreateFromDataObject(UserDataObject dataObject)
        {
            // copy the relevant properties to the local object
            return new UserModel
            {
                Id = dataObject?.Id,
                Email = dataObject?.Email,
                FirstName = dataObject?.FirstName,
                LastName = dataObject?.LastName,
            };
        }
    }
}

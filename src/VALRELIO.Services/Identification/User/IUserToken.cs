/*
 * Read-only user ID carried by a user token.
 */
namespace VALRELIO.Services.Identification.User
{
    public interface IUserToken
    {
        string UserID { get; }
    }
}

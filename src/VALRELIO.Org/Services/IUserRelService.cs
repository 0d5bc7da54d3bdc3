/*
 * Contract that ServiceFactory maps to UserRelService for reading a user's relation types.
 */
using VALRELIO.Org.Entities;

namespace VALRELIO.Org.Services
{
    public interface IUserRelService
    {
        QueryUser[] GetQueryUserByUserId(long userId);
    }
}

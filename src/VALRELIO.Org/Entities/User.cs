/*
 * User ID plus department, built by UserService.GetUserByCode.
 */
namespace VALRELIO.Org.Entities
{
    public class User
    {
        public long UserId { get; set; }
        public Dept Dept { get; set; }
    }
}

/*
 * Carries one relation type for each user relation row that UserRelService reads.
 */
namespace VALRELIO.Org.Entities
{
    public class QueryUser
    {
        public int RelType { get; set; }
    }
}

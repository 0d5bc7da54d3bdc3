/*
 * Holds a department's full ID, which UserService fills from F_FULL_DEPT_ID.
 */
namespace VALRELIO.Org.Entities
{
    public class Dept
    {
        public string FullDeptId { get; set; }
    }
}

/*
 * Settable IUserToken property bag; SessionContext keeps it and exposes its LangID, UserID and
 * UserName.
 */
using VALRELIO.Services.Identification.User;

namespace VALRELIO.Services.Identification
{
    public class BasicUserToken : IUserToken
    {
        public string UserCode { get; set; }
        public string UserName { get; set; }
        public string UserID { get; set; }
        public int LangID { get; set; }
    }
}

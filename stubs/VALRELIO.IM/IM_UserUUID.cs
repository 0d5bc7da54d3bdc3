// IM 服务器客户端的替身：用户标识（平台与用户 ID）
namespace VALRELIO.IM.Message
{
    public class IM_UserUUID
    {
        public int nPlatID;
        public int nUserID;
    }
}

// IM 服务器客户端的替身：发送结果
namespace VALRELIO.IM.Message
{
    public class SendMessageResult
    {
        public int nSentCount;

        public override string ToString()
        {
            return string.Format("SendMessageResult: {0} message(s) sent", nSentCount);
        }
    }
}

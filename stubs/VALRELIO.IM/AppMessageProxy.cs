// IM 服务器客户端的替身：每个接收人一行，存入连接串所指数据库的 T_IM_MESSAGE
using System;
using MySqlConnector;

namespace VALRELIO.IM.Message
{
    public class AppMessageProxy
    {
        public SendMessageResult SendMessageByUserID_Runtime(IM_UserUUID sender, IM_MsgRecerverList receivers, string content, string appName, int nMessageType, bool bOption1, bool bOption2, string connectionString, bool bOption3)
        {
            SendMessageResult result = new SendMessageResult();
            using (MySqlConnection conn = new MySqlConnection(connectionString))
            {
                conn.Open();
                foreach (IM_UserUUID receiver in receivers.Receivers)
                {
                    MySqlCommand cmd = new MySqlCommand("INSERT INTO T_IM_MESSAGE(F_PLAT_ID, F_SENDER_ID, F_RECEIVER_ID, F_CONTENT, F_APP_NAME, F_SEND_TIME) VALUES(@F_PLAT_ID, @F_SENDER_ID, @F_RECEIVER_ID, @F_CONTENT, @F_APP_NAME, @F_SEND_TIME)", conn);
                    cmd.Parameters.AddWithValue("@F_PLAT_ID", receiver.nPlatID);
                    cmd.Parameters.AddWithValue("@F_SENDER_ID", sender.nUserID);
                    cmd.Parameters.AddWithValue("@F_RECEIVER_ID", receiver.nUserID);
                    cmd.Parameters.AddWithValue("@F_CONTENT", content);
                    cmd.Parameters.AddWithValue("@F_APP_NAME", appName);
                    cmd.Parameters.AddWithValue("@F_SEND_TIME", DateTime.Now);
                    result.nSentCount += cmd.ExecuteNonQuery();
                }
            }
            return result;
        }
    }
}

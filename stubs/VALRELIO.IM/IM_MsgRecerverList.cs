// IM 服务器客户端的替身：消息接收人列表
using System.Collections.Generic;

namespace VALRELIO.IM.Message
{
    public class IM_MsgRecerverList
    {
        public List<IM_UserUUID> Receivers = new List<IM_UserUUID>();

        public void AddReceiver(int nPlatID, int nUserID)
        {
            IM_UserUUID receiver = new IM_UserUUID();
            receiver.nPlatID = nPlatID;
            receiver.nUserID = nUserID;
            Receivers.Add(receiver);
        }
    }
}

namespace FenneTec.QuateRix
{
    /// <summary>
    /// 对讲命令字
    /// </summary>
    public enum enmSpeakCommandType
    { 
        ///<summary>
        ///请求对讲命令字
        ///</summary>
         VOICE_TALK_REQ_CMD = 0x1000,
        
         /// <summary>
         ///允许对讲
         /// </summary>
         VOICE_TALK_ACCEPT_CMD= 0x1002,
        
         /// <summary>
         ///拒绝对讲
         /// </summary>
         VOICE_TALK_REJECT_CMD= 0x1003,
        
         /// <summary>
         ///结束对讲
         /// </summary>
         VOICE_TALK_STOP_CMD = 0x1004,
        
         /// <summary>
         ///忙
         /// </summary>
         VOICE_TALK_BUSY_CMD = 0x1005,
        
         /// <summary>
         ///呼叫超时
         /// </summary>
         DEVICE_TIMEOUT_CMD = 0x1006,
        
         /// <summary>
         ///开始通话
         /// </summary>
         VOICE_TALK_START_CMD = 0x1007,

         /// <summary>
         ///空
         /// </summary>
         VOICE_TALK_NONE = 0x1008,
    }
}

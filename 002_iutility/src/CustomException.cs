using System;

namespace iutility
{
    /// <summary>
    /// An error known by its message code; MsgReplace fills the code's %…% placeholder.
    /// </summary>
    public class CustomException : Exception
    {
        public string MsgCd { get; set; }
        public string MsgReplace { get; set; }

        public CustomException(string msgCd) : base(msgCd)
        {
            MsgCd = msgCd;
        }

        public CustomException(string msgCd, string msgReplace) : base(msgCd)
        {
            MsgCd = msgCd;
            MsgReplace = msgReplace;
        }
    }
}

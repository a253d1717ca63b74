using System;


namespace ObnoRio
{
    public partial class ErrException : Exception
    {
        public string sCodeStr;
        /// <summary>
        /// Names the code as ErrCodeToString does. A null or empty extension leaves out the
        /// parenthesised part.
        /// </summary>
        public static string MessageString(int iErrorCode, string sErrMsgExt)
        {
            if (string.IsNullOrEmpty(sErrMsgExt))
                return ErrCodeToString((ErrCode)iErrorCode);
            else
                return ErrCodeToString((ErrCode)iErrorCode) + " (" + sErrMsgExt + ")";
        }

        public string CodeStr()
        {
            return this.sCodeStr;
        }

        public ErrException(ErrCode enVal, string sMsg, Exception e)
            : base(MessageString((int)enVal, sMsg), e)
        {
            m_ErrCode = enVal;
            m_Comment = sMsg;
            this.sCodeStr = ErrCodeToString(enVal);
        }
    }
}

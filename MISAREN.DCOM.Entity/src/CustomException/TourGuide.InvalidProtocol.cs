/*
 * InvalidProtocolException is an ApplicationException with the four usual constructors, so it can
 * be thrown with no message, a message, or a message and an inner exception.
 */
using System;
using System.Runtime.Serialization;

//非法通讯异常类
namespace MISAREN.DCOM.Entity.CustomException
{
    [Serializable]
    public class InvalidProtocolException : ApplicationException
    {
        public InvalidProtocolException() 
            : base()
        {
        }

        public InvalidProtocolException(string _errMsg) 
            : base(_errMsg)
        {
        }

        public InvalidProtocolException(string _errMsg, Exception _inner) 
            : base(_errMsg, _inner)
        {
        }

        /// <summary>
        /// Serialization calls this constructor to rebuild the exception.
        /// </summary>
        protected InvalidProtocolException(SerializationInfo _seriaInfo, StreamingContext _strContxt) 
            : base(_seriaInfo, _strContxt)
        {
        }
    }
}

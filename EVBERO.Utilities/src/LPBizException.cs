/*
 * Defines an application exception that carries a string code next to its message. It can be built
 * from a code and message, from an enum whose number and description fill both, from a bare code,
 * or from another exception, which gets the generic code. Code and message live in private fields
 * that GetObjectData writes and the serialization constructor reads back, so both survive a
 * serialization round trip.
 */
using System;
using System.Runtime.Serialization;

namespace EVBERO.Utilities
{
    /// <summary>
    /// The goal of this exception is for service end servicee communication and error handling.
    /// </summary>
    [Serializable]
    public class LPBizException : ApplicationException
    {
        public const string GenericCode = "-1";
        private string _code;
        private string _message;

        // Serialization constructor
        protected LPBizException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The keys "code" and "message" must match those written in GetObjectData, because
            // GetString throws when a key is missing.
            _code = info.GetString("code");
            _message = info.GetString("message");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("code", _code, typeof(string));
            info.AddValue("message", _message, typeof(string));

            base.GetObjectData(info, context);
        }

        public LPBizException(string code, string message) : base(message)
        {
            _code = code;
            _message = message;
        }

        public LPBizException(Enum responseCode) : base(responseCode.Description())
        {
            _code = responseCode.StringEnumNumber();
            _message = responseCode.Description();
        }

        /// <summary>
        /// Message stays null here, since the property reads the private field and not the base
        /// exception's default text.
        /// </summary>
        public LPBizException(string code)
        {
            _code = code;
        }

        /// <summary>
        /// Only the message text is copied; the given exception is not attached as InnerException.
        /// </summary>
        public LPBizException(Exception ex) : base(ex.Message)
        {
            _code = GenericCode;
            _message = ex.Message;
        }

        #region Properties

        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        #endregion
    }
}

// Stand-in for the Parse SDK: ParseException, the error a failed task carries (inside its
// AggregateException), with the codes and messages the game's code tests.
using System;

namespace Parse
{
    public class ParseException : Exception
    {
        public enum ErrorCode
        {
            OtherCause = -1,
            ConnectionFailed = 100,
            ObjectNotFound = 101,
            MissingObjectId = 104,
            ScriptFailed = 141,
            RequestLimitExceeded = 155,
            UsernameMissing = 200,
            PasswordMissing = 201,
            UsernameTaken = 202,
            EmailTaken = 203,
            EmailNotFound = 205,
            MustCreateUserThroughSignup = 207,
            AccountAlreadyLinked = 208
        }

        public ParseException(ErrorCode code, string message, Exception cause = null) : base(message, cause)
        {
            Code = code;
        }

        public ErrorCode Code { get; private set; }
    }
}

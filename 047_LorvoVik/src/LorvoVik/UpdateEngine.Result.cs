/*
 * Outcome of engine operations as a code plus a message. The static instances share common
 * outcomes, and the shown callers test Code rather than comparing instances.
 */
using System;

namespace LorvoVik
{
    public static partial class UpdateEngine
    {
        public enum ResultCodeEnum
        {
            Success,
            Failed,
            Aborted,
            BuildNotAvailable,
            NewBuildNotAvailable,
            Retry
        }
        public class Result
        {
            private ResultCodeEnum _code;
            private String _message;

            public Result(ResultCodeEnum code, String message)
            {
                _code = code;
                _message = message;
            }
            public Result(ResultCodeEnum code)
            {
                _code = code;
                _message = String.Empty;
            }
            /// <summary>
            /// The message-only constructor always produces Failed; it wraps exception and error
            /// texts.
            /// </summary>
            public Result(String errorMessage)
            {
                _code = ResultCodeEnum.Failed;
                _message = errorMessage;
            }

            public ResultCodeEnum Code { get { return _code; } }
            /// <summary>
            /// A null message, as in Retry, reads as an empty string, so callers can format Message
            /// without a null check.
            /// </summary>
            public String Message { get { return _message == null ? String.Empty : _message; } }

            /// <summary>
            /// Timeout carries code Failed, so only its message tells it apart from other failures.
            /// </summary>
            public static readonly Result Success = new Result(ResultCodeEnum.Success, Strings.UpdateEngine.Result.Success);
            public static readonly Result Aborted = new Result(ResultCodeEnum.Aborted, Strings.UpdateEngine.Result.Aborted);
            public static readonly Result Timeout = new Result(ResultCodeEnum.Failed, Strings.UpdateEngine.Result.Timeout);
            public static readonly Result Retry = new Result(ResultCodeEnum.Retry, null);
            public static readonly Result Unexpected = new Result(ResultCodeEnum.Failed, Strings.UpdateEngine.Result.Unexpected);
            public static readonly Result BuildNotAvailable = new Result(ResultCodeEnum.BuildNotAvailable, Strings.UpdateEngine.Result.BuildNotAvailable);
            public static readonly Result NewBuildNotAvailable = new Result(ResultCodeEnum.NewBuildNotAvailable, Strings.UpdateEngine.Result.NewBuildNotAvailable);
        }
    }
}

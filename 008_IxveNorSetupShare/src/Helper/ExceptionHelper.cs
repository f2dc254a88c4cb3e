/*
 * Creates a TaskCanceledException that carries an error code and optional stack trace text in its
 * Data dictionary.
 */
using System.Threading.Tasks;

using IxveNor.Setup.Share.Enum.Builder;

namespace IxveNor.Setup.Share.Helper
{
    public static class ExceptionHelper
    {
        #region Public Methods

        public static TaskCanceledException CreateTaskCanceledException(string message, FehlerCodes fehlerCode, System.Exception innerException = null, string stacktrace = null)
        {
            var exc = new TaskCanceledException(message, innerException);
            exc.Data.Add("FehlerCode", fehlerCode);
            // The key is added even when stacktrace is null, so readers still find
            // "InnerStacktrace", with a null value.
            exc.Data.Add("InnerStacktrace", stacktrace);

            return exc;
        }

        #endregion Public Methods
    }
}

// Stand-in for PlayFab's client SDK error model (PlayFab is a sign-in and data server, not
// rebuilt): the error the local stand-in server answers with, and its printable report.
namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        ServiceUnavailable,
        InvalidParams,
        AccountNotFound,
        NotAuthenticated,
    }

    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;

        public string GenerateErrorReport()
        {
            return Error + ": " + ErrorMessage;
        }
    }
}

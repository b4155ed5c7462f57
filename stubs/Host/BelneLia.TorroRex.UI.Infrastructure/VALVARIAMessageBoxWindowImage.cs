// Stand-in for the host's icons of its message box.
namespace BelneLia.TorroRex.UI.Infrastructure
{
    /// <summary>
    /// The icon a message box shows.
    /// </summary>
    public enum VALVARIAMessageBoxWindowImage
    {
        Error,
        QuestionMark,
        Information
    }
}

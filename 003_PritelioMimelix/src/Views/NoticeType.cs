/*
 * Two notice severities; WARNING is 0 and ERROR is 1.
 */
namespace Pritelio.Mimelix.Views
{
    public enum NoticeType
    {
        WARNING,

        ERROR
    }
}

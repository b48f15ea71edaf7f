/*
 * Task dialog button choices with explicit values, from None at 0 to Close at 4.
 */
namespace Pritelio.Mimelix.Views
{
    public enum TaskDialogButtonIndex
    {
        None = 0,

        One = 1,

        Two = 2,

        Three = 3,

        Close = 4,
    }
}

/*
 * Shared string constants: two single characters written as Unicode escapes.
 */
namespace Pritelio.Mimelix
{
    public static class StringConstants
    {
        public const string LessOrEqual = "\u2264";
        public const string GreaterOrEqual = "\u2265";
    }
}

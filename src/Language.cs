/*
 * Defines two language options: CN with value 0 and Other with value 1.
 */
namespace TelbeLia
{
    public enum Language
    {
        CN = 0,
        Other = 1
    }
}

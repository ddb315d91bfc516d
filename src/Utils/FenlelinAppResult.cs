/*
 * Plain data type holding two settable boolean flags.
 */
namespace TelbeLia.Utils
{
    public class FenlelinAppResult
    {
        public bool IsFenlelinApp { get; set; }
        public bool IsOldServer { get; set; }
    }
}

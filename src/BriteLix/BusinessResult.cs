/*
 * Result base holding a message and a code, FAIL (-1) until set to SUCCESS (0).
 */
namespace BriteLix
{
    public abstract class BusinessResult
    {
        public static readonly int FAIL = -1;

        public static readonly int SUCCESS = 0;

        public string message = null;

        public int result = BusinessResult.FAIL;

        protected BusinessResult()
        {
        }
    }
}

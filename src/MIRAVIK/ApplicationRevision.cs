/*
 * Exposes a fixed, read-only application revision number, which is -1.
 */
namespace MIRAVIK
{
    public static class ApplicationRevision
    {
        private static readonly int AppRevision = -1;

        public static int Revision
        {
            get
            {
                return AppRevision;
            }
        }
    }
}

using System;

namespace cydavia.PortalClientLibrary
{
    public static class Cosmetics
    {
        public static class MemoryManagement
        {
            /// <summary>
            /// Frees the memory that is no longer used.
            /// </summary>
            public static void FlushMemory()
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }
    }
}

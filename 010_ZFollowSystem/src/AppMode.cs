/*
 * Global mutable flags for run modes that other code reads; for example, IsSimulatedDriver
 * switches status and capacitance to simulated values.
 */
namespace ZFollowSystem
{
    public static class AppMode
    {
        public static bool IsSelfMode = false;
        public static bool IsSimulatedDriver = false;

        public static bool IsInDesignMode=true;
        public static bool IsTestMode=false;
        public static bool IsFirstRenderUi = true;
    }
}

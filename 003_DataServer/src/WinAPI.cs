using System.Runtime.InteropServices;

namespace DataServer
{
    /// <summary>
    /// Windows multimedia timer resolution for this process (1 ms while the server runs).
    /// </summary>
    static class WinAPI
    {
        [DllImport("winmm.dll", EntryPoint = "timeBeginPeriod")]
        public static extern uint TimeBeginPeriod(uint uMilliseconds);

        [DllImport("winmm.dll", EntryPoint = "timeEndPeriod")]
        public static extern uint TimeEndPeriod(uint uMilliseconds);
    }
}

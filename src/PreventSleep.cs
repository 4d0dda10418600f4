using UnityEngine;
using System.Runtime.InteropServices;
using System.Threading;

public class PreventSleep : MonoBehaviour
{
    private bool preventSleep = true;
    private Thread sleepPreventionThread;

    private void Start()
    {
        sleepPreventionThread = new Thread(PreventSleepMode);
        sleepPreventionThread.Start();
    }

    private void OnDestroy()
    {
        preventSleep = false;
        if (sleepPreventionThread != null && sleepPreventionThread.IsAlive)
        {
            sleepPreventionThread.Join();
        }
    }

    private void PreventSleepMode()
    {
        while (preventSleep)
        {
            Thread.Sleep(30000); // Sleep for 30 seconds
            NativeMethods.ResetSleepTimer();
        }
    }

    private static class NativeMethods
    {
        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);

        public static void ResetSleepTimer()
        {
            SetThreadExecutionState(0x80000000 | 0x00000002); // ES_CONTINUOUS | ES_SYSTEM_REQUIRED
        }
    }
}

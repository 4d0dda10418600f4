/*
 * Keeps Windows from sleeping while this component lives. A background thread calls
 * SetThreadExecutionState every 30 seconds, and OnDestroy signals the thread and waits for it to
 * exit.
 */
using UnityEngine;
using System.Runtime.InteropServices;
using System.Threading;

public class PreventSleep : MonoBehaviour
{
    private bool preventSleep = true;
    private Thread sleepPreventionThread;
    private readonly ManualResetEvent stopRequested = new ManualResetEvent(false);

    private void Start()
    {
        sleepPreventionThread = new Thread(PreventSleepMode);
        sleepPreventionThread.Start();
    }

    private void OnDestroy()
    {
        preventSleep = false;
        stopRequested.Set();
        if (sleepPreventionThread != null && sleepPreventionThread.IsAlive)
        {
            // Join blocks the main thread until the worker leaves its wait, and the Set above
            // makes that wake-up immediate.
            sleepPreventionThread.Join();
        }
    }

    private void PreventSleepMode()
    {
        while (preventSleep)
        {
            if (stopRequested.WaitOne(30000)) break; // Sleep for 30 seconds, or until OnDestroy
            // The first reset runs 30 seconds after Start, not immediately.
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

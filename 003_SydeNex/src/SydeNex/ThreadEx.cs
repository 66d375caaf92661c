/*
 * Waits a number of seconds or milliseconds, optionally ending early when a wait handle is
 * signalled. It returns WaitHandle.WaitTimeout or the index of the signalled handle.
 */
using System;
using System.Threading;

namespace SydeNex
{
    public static class ThreadEx
    {
        private static readonly int DEFAULT_SLEEP_TIME = 10 * 1000;        //要は10秒

        public static int sleep(int time, WaitHandle[] wait_handles = null)
        {
            return sleepMilliseconds(DateTime.Now, time * 1000, wait_handles);
        }

        public static int sleepMilliseconds(int time, WaitHandle[] wait_handles = null)
        {
            return sleepMilliseconds(DateTime.Now, time, wait_handles);
        }

        public static int sleep(DateTime from, int time, WaitHandle[] wait_handles = null)
        {
            return sleepMilliseconds(from, time * 1000, wait_handles);
        }

        /// <summary>
        /// The wait is measured from from, not from the call, and runs in slices of at most 10 s,
        /// each recomputing what is left. Example: 25000 ms from now waits about 10000, 10000 and
        /// 5000 ms; if handle 1 fires at 12 s, the result is 1. Without handles, Thread.Sleep can't
        /// end early.
        /// </summary>
        public static int sleepMilliseconds(DateTime from, int time, WaitHandle[] wait_handles = null)
        {
            if(time <= 0) {
                return WaitHandle.WaitTimeout;
            }

            int wait_result = WaitHandle.WaitTimeout;
            int thread_sleep_time = DEFAULT_SLEEP_TIME;
            int rest;
            while(enableContinueSleep(ref from, time, out rest)) {
                thread_sleep_time = Math.Min(rest, DEFAULT_SLEEP_TIME);

                if(wait_handles != null) {
                    wait_result = WaitHandle.WaitAny(wait_handles, thread_sleep_time);
                    if(wait_result == WaitHandle.WaitTimeout) {
                        continue;
                    } else {
                        break;
                    } 
                } else {
                    Thread.Sleep(thread_sleep_time);
                }
            }
            return wait_result;
        }

        private static bool enableContinueSleep(ref DateTime from, int ms_time, out int rest_time)
        {
            int time_from;
            var time_span = DateTime.Now - from;
            // Duration takes the absolute value, so a from in the future also counts as elapsed
            // time.
            time_span = time_span.Duration();
            time_from = (int)time_span.TotalMilliseconds;

            rest_time = ms_time - time_from;
            if(rest_time <= 0) {
                rest_time = 0;
                return false;
            }
            return true;
        }
    }
}

/*
 * Invokes delegates only when they are not null, so optional callbacks can be called without a
 * check at each call site.
 */
using System;

namespace SydeNex
{
    public static class MethodEx
    {
        public static void execute(this Action func)
        {
            // func is a copy of the caller's delegate reference, so it can't turn null between the
            // check and the call. Exceptions from the delegate propagate.
            if(func != null) {
                func();
            }
        }

        public static void execute<T>(this Action<T> func, T param)
        {
            if(func != null) {
                func(param);
            }
        }

        public static void execute<T1, T2>(this Action<T1, T2> func, T1 p1, T2 p2)
        {
            if(func != null) {
                func(p1, p2);
            }
        }

        public static void execute<T1, T2, T3>(this Action<T1, T2, T3> func, T1 p1, T2 p2, T3 p3)
        {
            if(func != null) {
                func(p1, p2, p3);
            }
        }

        public static void execute<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> func, T1 p1, T2 p2, T3 p3, T4 p4)
        {
            if(func != null) {
                func(p1, p2, p3, p4);
            }
        }

        /// <summary>
        /// Returns default_value rather than default(T) when func is null; default_value is
        /// default(T) unless one is passed.
        /// </summary>
        public static T execute<T>(this Func<T> func, T default_value = default(T))
        {
            if(func != null) {
                return func();
            }
            return default_value;
        }
    }
}

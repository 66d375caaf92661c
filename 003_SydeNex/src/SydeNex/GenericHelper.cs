/*
 * Creates objects of a generic type, directly for a parameterless constructor and by reflection
 * for one or two arguments.
 */
using System;
using System.Reflection;

namespace SydeNex
{
    public static class GenericHelper
    {
        public static T CreateInstance<T>() where T : new()
        {
            return new T();
        }

        public static T CreateInstance<T, P1>(P1 p1)
        {
            // Finds only a public constructor whose parameter type is exactly the type argument
            // P1. If none exists, ctor is null and Invoke throws.
            var ctor = typeof(T).GetConstructor(new Type[]{typeof(P1)});
            return (T)ctor.Invoke(new object[]{p1});
        }

        public static T CreateInstance<T, P1, P2>(P1 p1, P2 p2)
        {
            var type = typeof(T);

            var param_types = new Type[2];
            param_types[0] = typeof(P1);
            param_types[1] = typeof(P2);

            // Unlike the one-argument form, this also finds non-public constructors.
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var ctor = type.GetConstructor(flags, null, param_types, null);

            return (T)ctor.Invoke(new object[]{p1, p2});
        }
    }
}

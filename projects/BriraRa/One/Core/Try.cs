/*
 * Runs delegates while swallowing every exception; the generic overload returns the
 * caller-supplied fallback value whenever the function throws.
 */
using System;

namespace One.Core
{
    public static class Try
    {
        public static void Execute(Action function)
        {
            try
            {
                function();
            }
            catch
            {
            }
        }

        public static T Execute<T>(Func<T> function, T resultOnException)
        {
            try
            {
                return function();
            }
            catch
            {
                return resultOnException;
            }
        }
    }
}

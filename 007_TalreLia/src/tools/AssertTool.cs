/*
 * Soft assertions: each check logs a bracketed tag and the current stack trace through Logger when
 * its condition fails, and never throws, so execution always continues.
 */
using System;
using System.Collections;

namespace TalreLia.tools
{
    public static class AssertTool
    {
        public static void AssertNotNull(object obj)
        {
            if (obj == null)
            {
                utils.Logger.Log("[AssertNotNull]\n" + Environment.StackTrace);
            }
        }

        public static void AssertNull(object obj)
        {
            if (obj != null)
            {
                utils.Logger.Log("[AssertNull]\n" + Environment.StackTrace);
            }
        }

        public static void ShouldNotBeCalled()
        {
            utils.Logger.Log("[ShouldNotBeCalled]\n" + Environment.StackTrace);
        }

        public static void NotImplemented()
        {
            utils.Logger.Log("[NotImplemented]\n" + Environment.StackTrace);
        }

        public static void AssertIsTrue(bool inBool)
        {
            if (!inBool)
            {
                utils.Logger.Log("[AssertIsTrue]\n" + Environment.StackTrace);
            }
        }

        /// <summary>
        /// A null list throws NullReferenceException on Count rather than logging.
        /// </summary>
        public static void AssertNotEmpty(ICollection list)
        {
            if (list.Count == 0)
            {
                utils.Logger.Log("[AssertNotEmpty]\n" + Environment.StackTrace);
            }
        }

        public static void AssertEqual(object obj1, object obj2)
        {
            // Uses obj1's own Equals override, so a null obj1 throws NullReferenceException;
            // AssertEqual(1, 1L) logs, because boxed Int32.Equals rejects an Int64.
            if (!obj1.Equals(obj2))
            {
                utils.Logger.Log("[AssertEqual]\n" + Environment.StackTrace);
            }
        }
    }
}

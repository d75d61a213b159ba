/*
 * Writes diagnostic text to the console and to a debug file through FileTool, with wrappers for
 * lock tracing, beta-test messages and crash reports. Log writes only when
 * BasePage.Connector.CanLog is true, while TryForceLog and the crash methods skip that check. Log,
 * TryForceLog and LogCrash catch and drop any exception from the write.
 */
using System;
using TalreLia.pages;
using TalreLia.tools;

namespace TalreLia.utils
{
    public static class Logger
    {
        /// <summary>
        /// Text without the fixed directory prefix comes back unchanged; null text throws, which
        /// Log and TryForceLog catch.
        /// </summary>
        public static string CleanPath(string text)
        {
            return text.Replace("D:\\Jalrebex\\Documents\\Dev\\TalreLia\\", "");
        }

        public static void Log(string text)
        {
            try
            {
                if (BasePage.Connector.CanLog)
                {
                    Console.WriteLine(text);
                    FileTool.TryLogIntoDebugFile(CleanPath(text), false);
                }
            }
            catch (Exception) { }
        }

        /// 
        /// Produce a log even if registered keys were not loaded
        /// 
        public static void TryForceLog(string text)
        {
            try
            {
                FileTool.LogIntoDebugFile(CleanPath(text), false);
            }
            catch (Exception) { }
        }

        public static void LogKeyboard(string text)
        {
            // Neither wrapped in try/catch nor passed through CleanPath.
            FileTool.LogIntoDebugFile(text, true);
        }

        public enum LockState { RELEASE, RELEASED, UNLOCK }

        public static void TryLogLockInfo(string lockName, bool isStart)
        {
            // isStart: about to wait for the lock; false: the lock was just taken.
            Log($"[LOCK] {lockName} {(isStart ? "WAIT" : "TAKEN")}");
        }

        public static void TryLogLockInfo(string lockName, LockState lockState)
        {
            // The enum prints by name, e.g. [LOCK] save RELEASED.
            Log($"[LOCK] {lockName} {lockState}");
        }

        public static void LogIfBetaTest(string message)
        {
            if (Options.TOURNAMENT_BETA_TEST)
                Log(message);
        }

        public static void LogCrash(string source, Exception exception)
        {
            LogCrash(source, exception == null ? "Exception is null" : exception.ToString());
        }

        public static void LogCrash(string source, string details)
        {
            try
            {
                // TryForceLog is used so crash reports are written even when CanLog is false.
                TryForceLog(BuildCrashText(source, details));
            }
            catch (Exception) { }
        }

        private static string BuildCrashText(string source, string details)
        {
            string dateString = DateTools.DateToString(DateTime.Now, "yyyy-MM-ddTHH:mm:ssK");
            string cleanedDetails = CleanPath(details ?? "No details");
            // Gives timestamp | [CRASH] source | details, with null details written as No details.
            return $"{dateString} | [CRASH] {source} | {cleanedDetails}";
        }
    }
}

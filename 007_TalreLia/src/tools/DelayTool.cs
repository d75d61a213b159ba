/*
 * Runs an action after a delay in milliseconds without blocking the caller. The methods are async
 * void, so the caller goes on at once and cannot await them, and exceptions are logged as crashes
 * rather than raised. The UI variants can be cancelled during the wait and check for cancellation
 * again before posting the action to the UI thread. DelayAction runs the action on a thread-pool
 * task and checks its source only once the wait is over.
 */
using TalreLia.pages;
using TalreLia.utils;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TalreLia.tools
{
    public class DelayTool
    {
        public static async void DelayUiThreadAction(int delay, Action action, CancellationToken? token)
        {
            try
            {
                if (token != null)
                    await Task.Delay(delay, cancellationToken: token.Value);
                else
                    await Task.Delay(delay);

                // Checked again after the wait, so a cancel that arrives just as the delay ends
                // still stops the action. A cancel during the wait throws TaskCanceledException,
                // which is swallowed.
                if (token == null || !token.Value.IsCancellationRequested)
                    PlatformDependant.RunOnUiThread(action);
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception e)
            {
                Logger.LogCrash(nameof(DelayTool) + "." + nameof(DelayUiThreadAction) + "(token)", e);
            }
        }

        public static async void DelayUiThreadAction(int delay, Action action, CancellationTokenSource cancellationTokenSource = null)
        {
            try
            {
                if (cancellationTokenSource != null)
                    await Task.Delay(delay, cancellationToken: cancellationTokenSource.Token);
                else
                    await Task.Delay(delay);

                if (cancellationTokenSource == null || !cancellationTokenSource.IsCancellationRequested)
                    PlatformDependant.RunOnUiThread(action);
            }
            catch (TaskCanceledException)
            {
            }
            catch (Exception e)
            {
                Logger.LogCrash(nameof(DelayTool) + "." + nameof(DelayUiThreadAction) + "(source)", e);
            }
        }

        public static async void DelayAction(int delay, Action action, CancellationTokenSource cancellationTokenSource = null)
        {
            try
            {
                await Task.Run(async () =>
                    {
                        // The wait itself cannot be cancelled here. The source only stops the
                        // action, which runs on a thread-pool thread rather than the UI thread.
                        await Task.Delay(delay);

                        if (cancellationTokenSource == null || !cancellationTokenSource.IsCancellationRequested)
                            action.Invoke();
                    });
            }
            catch (Exception e)
            {
                Logger.LogCrash(nameof(DelayTool) + "." + nameof(DelayAction), e);
            }
        }

        public static void DelayToast(BasePage basePage, int delay, string text, bool notInvasive = false)
        {
            // No source is passed, so the toast cannot be cancelled once scheduled.
            DelayUiThreadAction(delay, () => { basePage.ShowToast(text, notInvasive); });
        }
    }
}

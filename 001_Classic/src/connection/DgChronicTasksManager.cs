/*
 * Runs the recurring match cleaning jobs. Start sets up one self-renewing timer chain per cleaning
 * type, all sharing one cancellation token source. Each chain waits until the next trigger time,
 * runs the clean when the online server is connected, then schedules itself again.
 */
using System;
using System.Threading;

using Classic.connection.serverbackup;

using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

using static TalreLia.pages.BasePage;

namespace Classic.connection
{
    public static class DgChronicTasksManager
    {
        private static ClassicServer ClassicServer => (ClassicServer) OnlineServer;
        
        /// <summary>
        /// The five chains run independently; cancelling the shared token source is the one shared
        /// stop signal.
        /// </summary>
        public static void Start(CancellationTokenSource token)
        {
            ScheduleMatchCleanUp(DgCleaningType.INACTIVE_MATCH, token);
            ScheduleMatchCleanUp(DgCleaningType.NO_OPPONENT_ANSWER, token);
            ScheduleMatchCleanUp(DgCleaningType.MM_WITHOUT_OPPONENT, token);
            ScheduleMatchCleanUp(DgCleaningType.REMIND_TO_PLAY, token);
            ScheduleMatchCleanUp(DgCleaningType.CAN_FORCE_ABANDON, token);
        }

        private static void ScheduleMatchCleanUp(DgCleaningType dgCleaningType, CancellationTokenSource token)
        {
            DateTime scheduledTime = GetScheduledTime(dgCleaningType);
            
            // Debug mode uses a fixed 60 s interval; otherwise the delay is the milliseconds left
            // until the computed trigger time, cast to int.
            DelayTool.DelayAction(Connector.IsDebug ? 60000 : (int) (scheduledTime - DateTime.Now).TotalMilliseconds, () =>
            {
                if (Connector.IsOnlineServerConnected)
					TryClean(dgCleaningType);
				
				// Rescheduling happens even when disconnected or when the clean was skipped, so
				// the chain keeps going; the same token is handed to each new delay.
				ScheduleMatchCleanUp(dgCleaningType, token);
			}, token);
        }

        /// <summary>
        /// Starts at today's trigger hour and adds the step until it is not in the past. Example:
        /// INACTIVE_MATCH (hour 4, step 24) at 10:00 gives 04:00 tomorrow, and MM_WITHOUT_OPPONENT
        /// (hour 0, step 2) at 13:30 gives 14:00.
        /// </summary>
        private static DateTime GetScheduledTime(DgCleaningType dgCleaningType)
        {
            DateTime now = DateTime.Now;
            DateTime date = new DateTime(now.Year, now.Month, now.Day,
                DgCleaningTypeHelper.GetTriggerHour(dgCleaningType), 0, 0, 0);
			
            while (date < now)
                date = date.AddHours(DgCleaningTypeHelper.GetTriggerHoursStep(dgCleaningType));

            return date;
        }

        private static void TryClean(DgCleaningType dgCleaningType)
        {
            // During maintenance only a log line is written; the caller still schedules the next
            // run.
            if (ClassicServer.IsRennetoServerInMaintenance)
            {
                Logger.Log("Cleaning delayed games ignored because RenneTo server is in maintenance (action : " + DgCleaningTypeHelper.GetKey(dgCleaningType) + ")...");
                return;
            }
            
            Logger.Log("Cleaning delayed games (action : " + DgCleaningTypeHelper.GetKey(dgCleaningType) + ")...");
            // The background task is started without being awaited, so this method returns before
            // cleaning ends.
            new ServerBackupCleanMatchsTask().DoInBackgroundAsync(ClassicServer, dgCleaningType);
        }
    }
}

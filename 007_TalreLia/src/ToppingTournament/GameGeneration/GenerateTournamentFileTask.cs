/*
 * Runs a list of tournament file generators on a background thread while a progress dialog is
 * shown, then reports the outcome on the UI thread. DoInBackgroundAsync shows the dialog, awaits
 * Run on the thread pool, and then calls OnPostExecute with Run's result. Run calls each generator
 * in order. All generators share one cancellation token and one running count of saved games. When
 * the run succeeds and more than one file is expected, OnPostExecute zips the generated files and
 * deletes the originals. It then shows a message in French.
 */
using TalreLia.dialogs;
using TalreLia.pages;
using TalreLia.tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalreLia.ToppingTournament.GameGeneration
{
    public class GenerateTournamentFileTask
    {
        #region enums

        /// <summary>
        /// Controls how GetTotalFilesNumberToGenerate counts output files: TOURNAMENT counts 1,
        /// DAY_ONLINE_GAMES uses the count given to the constructor, and WEEK_ONLINE_GAMES counts
        /// one per generator.
        /// </summary>
        public enum GenerationTypeEnum
        {
            TOURNAMENT,
            DAY_ONLINE_GAMES,
            WEEK_ONLINE_GAMES
        }

        #endregion

        #region cancellation

        /// <summary>
        /// Created once per task and handed to the progress dialog, so a cancel there trips the
        /// token that Run passes to every generator; OnPostExecute reads IsCancellationRequested to
        /// tell a cancel from an error.
        /// </summary>
        private CancellationTokenSource CancellationTokenSource { get; }

        public GenerateTournamentFileTask(List<TournamentConfigFileGenerator> generators, GenerationTypeEnum generationType, string zippedFilePath = null, int filesToGenerateNumber = 1)
        {
            Generators = generators;
            GenerationType = generationType;
            ZippedFilePath = zippedFilePath;
            FilesToGenerateNumber = filesToGenerateNumber;
            CancellationTokenSource = new CancellationTokenSource();
            // GetTotalFilesNumberToGenerate is evaluated here to an int, and it reads
            // GenerationType, FilesToGenerateNumber and Generators, so those assignments must come
            // first.
            ProgressDialog = TournamentFileGenerationTaskProgressDialog.NewInstance(BasePage, GetTotalFilesNumberToGenerate, CancellationTokenSource);
        }

        #endregion

        #region accessors

        private GenerationTypeEnum GenerationType { get; }

        private string ZippedFilePath { get; }

        private List<TournamentConfigFileGenerator> Generators { get; }

        private int FilesToGenerateNumber { get; }

        private TournamentFileGenerationTaskProgressDialog ProgressDialog { get; }

        /// <summary>
        /// Read from PlatformDependant.CurrentPage on every access, so each dialog goes to
        /// whichever page is current at that moment.
        /// </summary>
        private static BasePage BasePage => PlatformDependant.CurrentPage;

        /// <summary>
        /// Counts games, not files, across all generators; generators with 10, 10 and 12 games give
        /// 32, which each generator receives as the progress total.
        /// </summary>
        private int TotalFilesNumberToGenerate => Generators.Sum(generator => generator.GamesNumberToGenerate);

        #endregion

        #region methods

        private void OnPreExecute()
        {
            BasePage.ShowDialog(ProgressDialog);
        }

        private void OnPostExecute(bool success)
        {
            ProgressDialog.Dismiss(null);
            // In the single-file case, the success message shows only the folder of the first
            // generator's output.
            string outputDirectory = System.IO.Path.GetDirectoryName(Generators[0].OutputFilePath);
            int filesToGenerateNumber = GetTotalFilesNumberToGenerate;
            // Also selects the plural wording for the cancel and error messages.
            bool generateMultipleFile = filesToGenerateNumber > 1;

            string message;

            if (success && generateMultipleFile)
            {
                string[] filePaths = new string[filesToGenerateNumber];
                for (int i = 0; i < filesToGenerateNumber; i++)
                {
                    filePaths[i] = Generators[i].OutputFilePath;
                }
                // The archive is named from ZippedFilePath if given, otherwise from the first
                // generator's output, with ".db" replaced by ".zip"; "games/day1.db" becomes
                // "games/day1.zip".
                string zippedFilePath = (ZippedFilePath ?? Generators[0].OutputFilePath).Replace(".db", ".zip");
                FileTool.Compress_Windows(zippedFilePath, filePaths);
                // The separate files are removed after compression, so only the archive remains.
                foreach (TournamentConfigFileGenerator generator in Generators)
                {
                    FileTool.TryDeleteFile(generator.OutputFilePath);
                }
                message = $"Le fichier zip a correctement été généré. Vous pouvez le récupérer ici : //{zippedFilePath}//.";
            }
            else
            {
                // On success with one file, the message shows the folder; on failure it reports a
                // cancellation if one was requested, otherwise an error pointing to log.txt.
                message = success
                    ? $"Le fichier a correctement été généré. Vous pouvez le récupérer ici : //{outputDirectory}//."
                    : CancellationTokenSource.IsCancellationRequested
                        ? $"Vous avez annulé la génération {(generateMultipleFile ? "des fichiers" : "du fichier")}."
                        : $"Problème lors de la génération {(generateMultipleFile ? "des fichiers" : "du fichier")}. Consultez le fichier 'log.txt' pour plus de détails.";
            }

            BaseOkDialog okDialog = BaseOkDialog.NewInstance(BasePage, message, "games_generation_result", true);
            BasePage.ShowDialog(okDialog);
        }

        private int GetTotalFilesNumberToGenerate
        {
            get
            {
                return GenerationType switch
                {
                    GenerationTypeEnum.TOURNAMENT => 1,
                    GenerationTypeEnum.DAY_ONLINE_GAMES => FilesToGenerateNumber,
                    GenerationTypeEnum.WEEK_ONLINE_GAMES => Generators.Count,
                    _ => throw new ArgumentOutOfRangeException(),
                };
            }
        }

        /// <summary>
        /// async void, so callers cannot await it and learn the outcome only through the dialogs.
        /// </summary>
        public async void DoInBackgroundAsync()
        {
            PlatformDependant.RunOnUiThread(OnPreExecute);

            bool success = await Task.Run(Run);

            PlatformDependant.RunOnUiThread(() => OnPostExecute(success));
        }

        private bool Run()
        {
            // Passed by ref so each generator's progress continues from where the previous one
            // stopped.
            int currentSavedGamesNumberTotal = 0;

            foreach (TournamentConfigFileGenerator generator in Generators)
            {
                // The first generator that returns false ends the run, and the generators after it
                // are not started.
                if (generator.GenerateGames(ProgressDialog, CancellationTokenSource.Token, ref currentSavedGamesNumberTotal, TotalFilesNumberToGenerate) == false)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}

/*
 * Runs the file-backed save cycle for a board page. SaveGame reads the current file, builds a
 * fresh container field by field from either the page or that stored copy according to the
 * WhatToStoreFlag set, then serializes it to JSON, compresses it and writes it to StoringFilePath.
 * LoadGame undoes this through TryLoadFile, which returns a new empty container whenever the file
 * is missing, blank or unreadable. Subclasses provide the container type, the path and the JSON
 * deserialization.
 */
using TalreLia.board;
using TalreLia.pages;
using TalreLia.utils;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using TalreLia.tools;

namespace TalreLia.save
{
    //Bp : BoardPage
    //Mh : MovesHistory
    public abstract class GameStorer<Bp, Mh, Smr, Gs>
        where Smr : BaseStoredMoveResult
        where Bp : BoardPage
        where Mh : BaseMovesHistory<Smr> 
        where Gs : GameStorage<Smr>
    {
        [SuppressMessage("Style", "IDE0060:Supprimer le paramètre inutilisé", Justification = "Used by descendents !!")]
        protected abstract Gs DeserializeContainer(string json);

        protected abstract string StoringFilePath { get; }
        
        protected abstract Gs CreateGameStorage();

        public virtual bool HasStoredGame()
        {
            return FileTool.DoesFileExist(StoringFilePath);
        }

        /// <summary>
        /// Supports partial updates. For example, with whatToStore = {USER_SCORE} and a file
        /// holding MovesNumber 5, the new file keeps 5 and the stored board letters, and only the
        /// score comes from the page.
        /// </summary>
        public virtual void SaveGame(Bp boardPage, ISet<WhatToStoreFlag> whatToStore, int userWordIndex)
        {
            var newContainer = CreateGameStorage();
            // The old file must be read first so that unrequested fields survive. With no file,
            // those fields become null or 0.
            var storedContainer = TryLoadFile();

            FillNewContainer(newContainer, storedContainer, boardPage, whatToStore, userWordIndex);
            
            // A failure is only logged; the caller is not told.
            if (!TrySaveGameSaveFile(newContainer))
            {
                Logger.Log("SaveGame ERROR");
            }
        }

        protected virtual void FillNewContainer(Gs newContainer, Gs storedContainer, Bp boardPage,
            ISet<WhatToStoreFlag> whatToStore, int userWordIndex) {
            newContainer.BoardLetters = whatToStore.Contains(WhatToStoreFlag.BOARD_LETTERS) ?
                    boardPage.Board.BoardLetters : storedContainer.BoardLetters;

            // When the flag is set but the board has no history move, the stored value becomes
            // null and the older value is not kept.
            if (whatToStore.Contains(WhatToStoreFlag.LAST_HISTORY_MOVE_HAND_LETTERS)) {
                HistoryMove lastMove = boardPage.Board.LastHistoryMove;
                newContainer.LastHistoryMoveHandLetters = lastMove != null ? lastMove.HandLetters : null;
            } else {
                newContainer.LastHistoryMoveHandLetters = storedContainer.LastHistoryMoveHandLetters;
            }
            newContainer.HandLetters = whatToStore.Contains(WhatToStoreFlag.HAND_LETTERS) ?
                    boardPage.BaseHandLetters : storedContainer.HandLetters;

            newContainer.UserScore = whatToStore.Contains(WhatToStoreFlag.USER_SCORE) ?
                    boardPage.UserScore : storedContainer.UserScore;

            newContainer.MovesNumber = whatToStore.Contains(WhatToStoreFlag.MOVES_NUMBER) ?
                    boardPage.Board.MovesNumber : storedContainer.MovesNumber;
        }

        private bool TrySaveGameSaveFile(Gs container)
        {
            // The save folder is created on demand. success covers only the folder step, not the
            // write.
            bool success = FileTool.DoesFolderExist(FileTool.SaveFolder);
            if (!success)
            {
                success = FileTool.CreateDirectory(FileTool.SaveFolder);
            }
            if (success)
            {
                string containerString = JsonConvert.SerializeObject(container);
                // Compression here is why TryLoadFile must decompress before deserializing.
                string compressed = ZipStrTool.CompressString(containerString);
                FileTool.WriteIntoFile(StoringFilePath, compressed, false);
            }
            return success;
        }
        private Gs TryLoadFile()
        {
            if (FileTool.DoesFileExist(StoringFilePath))
            {
                // The text read here is still compressed; it is decompressed inside the try.
                string uncompressed = FileTool.ReadFile(StoringFilePath);
                if (!string.IsNullOrWhiteSpace(uncompressed))
                {
                    // Decompression and deserialization are both guarded, so a truncated or
                    // corrupted file gives a new empty container too.
                    try
                    {
                        var decompressString = ZipStrTool.UncompressString(uncompressed);
                        Gs gameMovesHistory = DeserializeContainer(decompressString);
                        return gameMovesHistory;
                    }
                    catch (Exception e)
                    {
                        Logger.Log("TryLoadFile ERROR: " + e);
                    }
                }
            }
            // Every failure path ends here, so callers get an empty container rather than null.
            return CreateGameStorage();

        }
        public virtual Gs LoadGame()
        {
            Logger.Log($"Loading game...");
            Gs gameStorage = TryLoadFile();
            return gameStorage;
        }

        /// <summary>
        /// Deletes only the file at StoringFilePath.
        /// </summary>
        public virtual void RemoveStoredGame() {
            FileTool.TryDeleteFile(StoringFilePath);
        }

    }
}

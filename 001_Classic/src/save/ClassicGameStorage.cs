/*
 * Storage type for a saved classic game whose BuildMoveResult always yields null.
 */
using Classic.pages;
using Classic.utils;
using TalreLia.board;
using TalreLia.save;

namespace Classic.save
{
    public class ClassicGameStorage : GameStorage<ClassicStoredMoveResult>
    {
        public override MoveResult BuildMoveResult()
        {
            return null;
        }
    }
}

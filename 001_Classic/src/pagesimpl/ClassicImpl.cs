/*
 * Connects the shared board logic to a classic page and its move-history type. It holds the page
 * only weakly and hands a fresh history to the base both at construction and whenever the base
 * asks for an empty one.
 */
using Classic.pages;
using Classic.save;
using Classic.utils;
using TalreLia.board;
using TalreLia.pages;
using TalreLia.pagesimpl;

namespace Classic.pagesimpl
{
    public class ClassicImpl : BoardImpl<ClassicPage, ClassicMovesHistory, ClassicGameStorage, ClassicStoredMoveResult>
    {
        /// <summary>
        /// Being weak, this reference does not keep the page alive; once the page is collected,
        /// GetPage yields null.
        /// </summary>
        private System.WeakReference<ClassicPage> ClassicPageRef { get; }

        public ClassicImpl(ClassicPage classicPage) : base(new ClassicMovesHistory())
        {
            this.ClassicPageRef = new System.WeakReference<ClassicPage>(classicPage);
        }

        protected override ClassicPage GetPage()
        {
            if (!ClassicPageRef.TryGetTarget(out var classicPage)) return null;
            return classicPage;
        }

        protected override ClassicMovesHistory CreateEmptyMoveHistory()
        {
            return new ClassicMovesHistory();
        }
    }
}

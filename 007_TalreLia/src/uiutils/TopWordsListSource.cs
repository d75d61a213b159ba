/*
 * A BestWordsListSource that can only be created through NewInstance, which constructs it and
 * calls Init before returning it. On phones every icon gets padding 5; elsewhere the base padding
 * for that index applies.
 */
using TalreLia.board;
using TalreLia.tools;

namespace TalreLia.uiutils
{
    public class TopWordsListSource : BestWordsListSource
    {
        private TopWordsListSource(SolutionsList solutionsList) : base(solutionsList)
        { }

        public static TopWordsListSource NewInstance(SolutionsList solutionsList)
        {
            var instance = new TopWordsListSource(solutionsList);
            instance.Init();
            return instance;
        }

        protected override Thickness GetIconPadding(int index)
        {
            return PlatformTool.IsPhone ? new Thickness(5) : base.GetIconPadding(index);
        }
    }
}

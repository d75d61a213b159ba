/*
 * Builds the template for one best-words row and holds the helpers that set the page flags gating
 * row clicks. The row is a grid holding the word, position, score and an info button, each bound
 * by property name to a BestWordListViewItemViewModel. Row taps on platforms other than Windows,
 * and the enable/disable helpers, act on the current page only when it is a BoardPage. The list
 * view's scroll handler and the info button's pointer events toggle those same flags.
 */
using TalreLia.pages;
using TalreLia.tools;

namespace TalreLia.uiutils
{
    public static class BestWordsListViewCell
    {
        public static Grid GetBestWordsListViewCell()
        {
            // One height drives both the row and the square info button, so the button always
            // matches the row height.
            double row1Height = LayoutTool.GetWordsListViewItemHeight();

            // The word column takes the remaining width while the other three size to their
            // content, so a long word is cut off at its tail instead of pushing the score aside.
            GridButton row1 = new GridButton
            {
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto)
                },
                HeightRequest = row1Height
            };
            if (PlatformTool.IsWindows)
            {
                row1.Margin = new Microsoft.Maui.Thickness(0, 0, 15, 0);
            }
            
            CustomSpannableLabel wordItemLabel = new CustomSpannableLabel
            {
                MaxLines = 1,
                Margin = new Microsoft.Maui.Thickness(10,0,0,0)
            };

            CustomSpannableLabel positionItemLabel = new CustomSpannableLabel {MaxLines = 1};
            CustomSpannableLabel pointsItemLabel = new CustomSpannableLabel {MaxLines = 1};
            WordsListViewInfoButton infoButton = new WordsListViewInfoButton
            {
                WidthRequest = row1Height,
                HeightRequest = row1Height,
                GestureRecognizers = { CreateGestureRecognizer() },
            };

            // On Windows the row gets no click handler, so tapping a row reaches the page only on
            // other platforms.
            if (!PlatformTool.IsWindows)
            {
                // The row learns its item index from the info button's WordIndex, which is bound
                // to the view model's Index.
                row1.Clicked += (sender, args) =>
                {
                    ((BoardPage) PlatformDependant.CurrentPage).BestWordsListView_OnItemTapped(infoButton.WordIndex);
                };
            }

            // The binding paths are plain strings matched to BestWordListViewItemViewModel
            // property names when the app runs, so renaming a property there breaks the binding
            // without a compile error.
            wordItemLabel.SetBinding(Label.FormattedTextProperty, "Word");
            positionItemLabel.SetBinding(Label.FormattedTextProperty, "Position");
            pointsItemLabel.SetBinding(Label.FormattedTextProperty, "Score");
            wordItemLabel.SetBinding(Label.TextColorProperty, "WordColor");
            positionItemLabel.SetBinding(Label.TextColorProperty, "PositionAndScoreColor");
            pointsItemLabel.SetBinding(Label.TextColorProperty, "PositionAndScoreColor");
            infoButton.SetBinding(WordsListViewInfoButton.CommandProperty, "Command");
            infoButton.SetBinding(WordsListViewInfoButton.WordIndexProperty, "Index");
            infoButton.SetBinding(CustomImageGridButton.ImageNameProperty, "ImageName");
            infoButton.SetBinding(CustomImageGridButton.ImagePaddingProperty, "IconPadding");
            infoButton.SetBinding(VisualElement.IsVisibleProperty, "IsInfoButtonVisible");
            row1.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

            bool isPhone = PlatformTool.IsPhone;
            wordItemLabel.FontSize = GetFontSize;
            positionItemLabel.FontSize = GetFontSize;
            pointsItemLabel.FontSize = GetFontSize;

            // Phones get tighter spacing around the position column: 4 on each side, against 10 on
            // the left and 12 on the right elsewhere.
            int positionLeftMargin = isPhone ? 4 : 10;
            int positionRightMargin = isPhone ? 4 : 12;
            positionItemLabel.Margin = new Microsoft.Maui.Thickness(positionLeftMargin, 0, positionRightMargin, 0);
            
            wordItemLabel.VerticalTextAlignment = TextAlignment.Center;
            positionItemLabel.VerticalTextAlignment = TextAlignment.Center;
            pointsItemLabel.VerticalTextAlignment = TextAlignment.Center;
            wordItemLabel.VerticalOptions = LayoutOptions.Center;
            positionItemLabel.VerticalOptions = LayoutOptions.Center;
            pointsItemLabel.VerticalOptions = LayoutOptions.Center;
            infoButton.VerticalOptions = LayoutOptions.Center;
            wordItemLabel.LineBreakMode = LineBreakMode.TailTruncation;
            
            row1.Add(wordItemLabel, 0);
            row1.Add(positionItemLabel, 1);
            row1.Add(pointsItemLabel, 2);
            row1.Add(infoButton, 3);

            return row1;
        }

        /// <summary>
        /// This helper and the three after it do nothing when the current page is not a BoardPage.
        /// </summary>
        public static void DisableListViewItemClick()
        {
            if (PlatformDependant.CurrentPage is BoardPage bp)
            {
                bp.IsListViewItemClickEnabled = false;
            }
        }
        
        public static void EnableListViewItemClick()
        {
            if (PlatformDependant.CurrentPage is BoardPage bp)
            {
                bp.IsListViewItemClickEnabled = true;
            }
        }

        public static void DisableListViewRightItemClick()
        {
            if (PlatformDependant.CurrentPage is BoardPage bp)
            {
                bp.IsListViewRightItemClickEnabled = false;
            }
        }
        
        public static void EnableListViewRightItemClick()
        {
            if (PlatformDependant.CurrentPage is BoardPage bp)
            {
                bp.IsListViewRightItemClickEnabled = true;
            }
        }
        
        /// <summary>
        /// While the pointer is over the info button, row clicks are turned off on the page, and
        /// they are turned back on when the pointer leaves. Right-button clicks are not touched
        /// here.
        /// </summary>
        private static PointerGestureRecognizer CreateGestureRecognizer()
        {
            var pointerGestureRecognizer = new PointerGestureRecognizer();
            
            pointerGestureRecognizer.PointerEntered += (s, e) =>
            {
                if (PlatformDependant.CurrentPage is BoardPage bp)
                {
                    bp.IsListViewItemClickEnabled = false;
                }
            };

            pointerGestureRecognizer.PointerExited += (s, e) =>
            {
                if (PlatformDependant.CurrentPage is BoardPage bp)
                {
                    bp.IsListViewItemClickEnabled = true;
                }
            };

            return pointerGestureRecognizer;
        }
        
        /// <summary>
        /// The size is 16 on phones and 20 elsewhere. The view model also uses it for its formatted
        /// word, position and score text.
        /// </summary>
        public static double GetFontSize => PlatformTool.IsPhone ? 16 : 20;
    }
}

/*
 * Base class for letter tiles: it keeps a tile's letter, its score text and background color, and
 * turns them into font sizes and a rounded background. The public SetIs methods set the letter,
 * score and color together, UpdateTileLayout scales the fonts from the tile width, and
 * DrawBackground paints the rounded rectangle. Subclasses supply TileWidth and can override the
 * colors and the background test.
 */
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

using TalreLia.board;
using TalreLia.pages;
using TalreLia.tools;
using TalreLia.utils;

namespace TalreLia.uiutils.drawing
{
	/// <summary>
	/// The class for drawing the tile's texts
	/// </summary>
	public abstract class TileDrawing : BaseTileDrawing
	{
		#region Properties -------------------------------

		/// <summary>
		/// Is the letter insertion direction indicator needed?
		/// </summary>
		public bool DisplayInsertionIndicator
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the insertion indicator direction
		/// </summary>
		protected DirectionHelper.Direction? WordInsertionIndicator
		{
			get;
			set;
		}

		protected Color BackgroundColor { get; set; }

		#endregion Properties ----------------------------

		protected abstract override double TileWidth();

		#region Color management -------------------------
		protected virtual Color GetBackgroundColor()
		{
            return BackgroundColor;
        }

        protected virtual void SetBackgroundColor(Color color)
        {
            BackgroundColor = color;
        }

        private void SetLetterAndScore(char? letter)
        {
            Letter = letter;
            // A null letter clears the score; a space is a joker, shown as "0" in classic mode and
            // blank otherwise; any other letter shows its point value as text.
            Score = Letter == null ? null : Letter == ' ' ? GetJokerScoreText() : Points.GetLetterPoints(Letter.Value).ToString();
        }

        protected void SetJoker(char letter)
        {
            Letter = letter;
            Score = GetJokerScoreText();
        }

		private static string GetJokerScoreText()
		{
			return BasePage.Connector.IsClassic ? "0" : " ";
		}

        public void SetIsFilled(char letter)
        {
            SetIsFilled(letter, utils.Colors.normalTileTextColor);
        }

        public void SetIsFilled(char letter, Color textColor)
        {
            SetTileTextColor(textColor);
            SetTileLetter(letter);

            // SetTileLetter has already set a background through GetFilledTileColor(false); this
            // later call wins, so filled tiles always get the letter tile color.
            SetBackgroundColor(utils.Colors.GetLetterTileColor);
        }

        private void SetTileLetter(char letter)
        {
            SetTile(letter, false);
        }

        protected void SetTile(char letter, bool isSpecial)
        {
            SetLetterAndScore(letter);
            // The letter is set first, then the color; an override of GetFilledTileColor can
            // therefore rely on the new letter.
            SetBackgroundColor(GetFilledTileColor(isSpecial));
        }

        public void SetIsEmpty()
        {
            SetLetterAndScore(null);
            SetBackgroundColor(GetEmptyTileColor());
        }

        protected virtual Color GetEmptyTileColor()
        {
            return Microsoft.Maui.Graphics.Colors.Transparent;
        }

        public void SetIsTransparent(char letter)
        {
            SetTileLetter(letter);
            // As in SetIsFilled, this color replaces the one SetTileLetter picked.
            SetBackgroundColor(utils.Colors.bitTransparentLetterTileColor);
        }

        protected void SetTileTextColor(Color color)
        {
            LetterColor = color;
            ScoreColor = color;
        }

        protected virtual Color GetFilledTileColor(bool isSpecial)
        {
            // By default the current background is kept, so SetTile alone leaves the color
            // unchanged unless a subclass overrides this.
            return GetBackgroundColor();
        }
        #endregion Color management -------------------------

        #region Layout management -------------------------
        protected internal override void UpdateTileLayout(double? tileSide = null)
        {
            // An explicit side wins over TileWidth(). On a phone, a side of 40 gives a letter font
            // of 28 and a score font of 10.
            double tileWidth = tileSide != null ? tileSide.Value : TileWidth();
            LetterFontSize = tileWidth * GetLetterTileWidthScale();
            ScoreFontSize = tileWidth * GetScoreTileWidthScale();
            DisplayScore = ComputeDisplayScore(tileWidth);
        }

		protected virtual bool ComputeDisplayScore(double tileWidth)
		{
			// Both scale values are positive, so the score is shown whenever the width is
			// positive.
			return tileWidth * GetScoreTileWidthScale() > 0.0;
		}

        public static double GetLetterTileWidthScale()
        {
            return PlatformTool.IsPhone ? 0.70 : 0.62;
        }

        public static double GetScoreTileWidthScale()
        {
            return PlatformTool.IsPhone ? 0.25 : 0.27;
        }
        #endregion Layout management -------------------------

        protected override void DrawBackground(BaseCanvas canvas, double baseWidth, double baseHeight)
		{
            if (ShouldDrawBackground() == true)
            {
                // The corner radius is a fifteenth of the width (45 gives 3), with a 1-unit black
                // outline around the fill.
                canvas.DrawRoundRect(0, 0, baseWidth, baseHeight, GetCornersRadius(baseWidth), 1.0, SKColors.Black, GetBackgroundColor().ToSKColor());
            }
		}

        /// <summary>
        /// By default only filled tiles get a background; empty tiles stay undrawn.
        /// </summary>
        protected virtual bool ShouldDrawBackground() => IsFilled;

        public static double GetCornersRadius(double width)
		{
			return width / 15.0;
		}
	}

}

/*
 * View contracts driven by game logic. They cover canvas overlays that redraw on Invalidate
 * (arrow, flash, word highlight, word score) and buttons. They also cover dragging between hand
 * and board, labels and fonts, gradients, timers, toasts, the score bar and the resize grip.
 * Several interfaces combine IBaseCanvasView with MAUI's IView, so one reference can be laid out
 * and also asked to redraw. Setter-only properties such as Opacity, TextColor or TotalTimeMs let
 * callers push values they never read back.
 */
using TalreLia.board;
using Microsoft.Maui;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace TalreLia.uiutils;

public interface IBaseCanvasView
{

    public void Invalidate();

}

public interface IArrowAndCluesTopView : IBaseCanvasView, IView
{

    /// <summary>
    /// Draws at the board cell given by line and column, pointing in the given direction;
    /// CancelArrow removes it.
    /// </summary>
    public void DrawArrow(int lineIndex, int colIndex, DirectionHelper.Direction direction);

    public void CancelArrow();

}

public interface IButton
{

    public bool IsMouseOver { get; set; }

    public bool IsButtonEnabled { get; set; }

    public bool IsClicked { get; set; }

    public bool IsAlternativeClickEnabled { get; }

    public double GetWidth { get; }

    public double GetHeight { get; }

    public event PropertyChangedEventHandler PropertyChanged;

    public void SendClicked();

    public void SendAlternativeClicked();

}

public interface IDragHoverLayout : IView
{

    public int CurrentDropHandTargetIndex { get; }

    public bool IsDragging { get; }

    /// <summary>
    /// A drag starts either from a hand tile index or from a board square, and the board variant
    /// also carries whether the letter is a joker. Both variants take the tile's base position and
    /// the pointer coordinates.
    /// </summary>
    public void TryInitDragFromHand(int handTileIndex, SKPoint baseTilePosition, double pointedX, double pointedY, char letter);

    public void TryInitDragFromBoard(Square pointedBoardSquare, SKPoint baseTilePosition, double pointedX, double pointedY, char letter, bool isJoker);

    public void UpdateDrag(double pointedX, double pointedY);

    public void EndDrag();

}

public interface IFlashTopView : IBaseCanvasView, IView
{

    public double Opacity { set; }

    /// <summary>
    /// Returns a Task, so callers can await the fade before resetting the view.
    /// </summary>
    public Task FadeTo(double opacity, uint timeMs);

    public void Reset();

    public void ShowRedFlash();

    public void ShowGreenFlash();

    public void ShowCountdown(int countdownSec);

}

public interface IFontView
{

    public Color TextColor { set; }

}

public interface IGradientView
{

    public float Scale { set; }

    public bool IsVisible { get; set; }

}

public interface IHighlightWordTopView : IBaseCanvasView, IView
{

    public double Opacity { set; }

    public Task FadeTo(double opacity, uint timeMs);

    public void CancelFade();

    public void Reset();

    /// <summary>
    /// color defaults to null when omitted.
    /// </summary>
    public void HighlightWord(IWord word, Color color = null);

}

public interface ILabel : IFontView
{

    public double FontSize { set; }

    public string Text { get; set; }

    public Thickness Padding { set; }

    public TextAlignment HorizontalTextAlignment { get; set; }

    public TextAlignment VerticalTextAlignment { get; set; }

}

public interface IMenuBackgroundView
{

    public void UpdateBackgroundColor(Color color);

}

public interface IRightPanelResizeView : IView
{

    public LayoutOptions HorizontalOptions { set; }

    public LayoutOptions VerticalOptions { set; }

    /// <summary>
    /// new hides IView.InputTransparent, which only has a getter, and redeclares it with a setter.
    /// </summary>
    public new bool InputTransparent { get; set; }

    public void DrawResizeGrip(double xPosition);

    public void HideGrip();

}

public interface IScoreBarView : IGradientView, IView
{

    public void SetBestScorePercent(float bestScorePercent, float secondaryScorePercent);

    public double HeightRequest { set; }

}

public interface ISimpleLabelButton : ILabel, IFontView
{

    public event EventHandler Clicked;

    public bool IsButtonEnabled { get; set; }

    public LayoutOptions HorizontalOptions { get; set; }

    public LayoutOptions VerticalOptions { get; set; }

    public Thickness Margin { get; set; }

}

public interface ITimerView : IView
{

    public Color TextColor { set; }

    public string Text { set; }

    public bool IsVisible { get; set; }

}

public interface IToast
{

    public string Message { get; }

    public void Show();

    public void Dismiss();

}

public interface ITopTimeView : IGradientView, IView
{

    public int TotalTimeMs { set; }

    public bool Show { set; }

    public bool IsEnteringWord { set; }

    public void Reset();

}

public interface IWordScoreTopView : IBaseCanvasView, IView
{

    public void DrawScore(int lineIndex, int colIndex, DirectionHelper.Direction wordDirection, int score);

    public void EraseScore();

}

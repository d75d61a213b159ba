namespace CALVINEX.Gestures;

/// <summary>
/// A control whose gestures are raised through its own GestureHandler.
/// </summary>
public interface IGestureAwareControl
{
    /// <summary>
    /// The handler that raises this control's gesture events and commands.
    /// </summary>
    GestureHandler GestureHandler { get; }
}

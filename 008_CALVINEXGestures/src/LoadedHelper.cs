namespace CALVINEX.Gestures;

/// <summary>
/// Loaded and Unloaded handlers shared by every gesture-aware control: the points where a platform
/// recogniser is attached to the control's native view and released again. This build has no
/// platform recogniser (no device input), so there is nothing to attach or release.
/// </summary>
public static class LoadedHelper
{
    public static void Element_Loaded(object sender, EventArgs e)
    {
    }

    public static void Element_Unloaded(object sender, EventArgs e)
    {
    }
}

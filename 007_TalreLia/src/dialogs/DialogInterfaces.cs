/*
 * Contracts between dialogs and their host pages. IGameStartDialogPage exposes the stored game,
 * time and chrono settings in current and custom variants, plus the joker flag, StoredOdsNum and
 * vocabulary level. It also has methods that write settings to preferences and refresh the timer,
 * letter selection and score bar. The other interfaces cover key activation results, resize
 * notifications, a road map refreshed from a moves history, and tile size.
 */
using TalreLia.game;
using TalreLia.pages;
using TalreLia.utils;

namespace TalreLia.dialogs;

public interface IGameStartDialogPage
{

    public GameSettings StoredGameSettings { get; }

    public TimeSettings StoredTimeSettings { get; }

    public ChronoOptions StoredChronoOptions { get; }

    public GameSettings StoredCustomGameSettings { get; }

    public TimeSettings StoredCustomTimeSettings { get; }

    public ChronoOptions StoredCustomChronoOptions { get; }

    public bool StoredIsJokerGame { get; }

    public int StoredOdsNum { get; }

    public VocLevel StoredVocLevel { get; }

    public void UpdateTimerBaseTime(TimeSettings timeSettings);

    public void SetSelectLetters(bool selectLetters);

    public void UpdateScoreBarVisibility(bool isVisible);

    public void StoreCustomGameSettingsInPrefs(GameSettings customGameSettings);

    public void StoreCustomTimeSettingsInPrefs(TimeSettings customTimeSettings);

    public void StoreCustomChronoOptionsInPrefs(ChronoOptions customChronoOptions);

    public void StoreChronoOptionsInPrefs(ChronoOptions chronoOptions);

}

public interface IKeyActivationDialog
{

    /// <summary>
    /// page defaults to null, so Dismiss() can be called without naming a page.
    /// </summary>
    public void Dismiss(BasePage page = null);

    public void KeyActivationSuccess();

    public void KeyActivationFailure(string errorMessage);

}

public interface IResizableModal
{

    public void OnSizeUpdated(double width, double height);

}

public interface IRoadMapDialog
{

    public void Dismiss(BasePage page = null);

    public void Update(IMovesHistory storedMovesHistory);

}

public interface IRowOrKeyboardDialog
{

    public double TileSide { get; }

}

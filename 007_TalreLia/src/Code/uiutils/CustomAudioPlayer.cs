/*
 * Loads a sound file from the app package in the background and plays it on request. Create builds
 * a player and starts the load, and Play does nothing until that load has produced a player.
 */
using TalreLia.utils;
using Plugin.Maui.Audio;

namespace TalreLia.Code.uiutils;

public class CustomAudioPlayer
{
    private IAudioPlayer? DefaultPlayer { get; set; }
    
    /// <summary>
    /// For example, "click.wav" becomes "sounds/click.wav", which OpenAppPackageFileAsync resolves
    /// inside the app package.
    /// </summary>
    protected static string GetSoundFilePath(string fileName)
    {
        string filePath = "sounds/" + fileName;
        return filePath;
    }
    
    public static CustomAudioPlayer Create(string fileName)
    {
        CustomAudioPlayer customAudioPlayer = new();
        customAudioPlayer.Init(fileName);
        return customAudioPlayer;
    }
    
    public void Init(string fileName)
    {
        string filePath = GetSoundFilePath(fileName);
        // Init returns before loading ends, and a failed load leaves DefaultPlayer null, so Play
        // calls stay silent in both cases.
        _ = Task.Run(async () =>
        {
            DefaultPlayer ??= await TryLoadSound(filePath);
        });
    }
    
    public static async Task<IAudioPlayer?> TryLoadSound(string filePath)
    {
        IAudioPlayer? audioPlayer = null;
        try
        {
            IAudioManager audioManager = AudioManager.Current;
            Stream stream = await FileSystem.OpenAppPackageFileAsync(filePath);
            audioPlayer = audioManager.CreatePlayer(stream);
        }
        catch (Exception ex)
        {
            Logger.Log("Loading audio error (filePath: " + filePath + ") " + ex);
        }
        return audioPlayer;
    }
    
    public void Play()
    {
        DefaultPlayer?.Play();
    }
}

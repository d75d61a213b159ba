// Stand-in for Plugin.Maui.Audio (package Plugin.Maui.Audio, not served here): AudioManager.Current
// makes players that read the whole sound stream and play it silently, this host having no
// sound output.
using System;
using System.IO;

namespace Plugin.Maui.Audio;

public interface IAudioManager
{
	IAudioPlayer CreatePlayer(Stream audioStream);
}

public interface IAudioPlayer : IDisposable
{
	void Play();

	void Stop();
}

public class AudioManager : IAudioManager
{
	public static IAudioManager Current { get; } = new AudioManager();

	public IAudioPlayer CreatePlayer(Stream audioStream)
	{
		return new SilentAudioPlayer(audioStream);
	}
}

class SilentAudioPlayer : IAudioPlayer
{
	byte[] sound;

	bool playing;

	public SilentAudioPlayer(Stream audioStream)
	{
		using var memory = new MemoryStream();
		audioStream.CopyTo(memory);
		sound = memory.ToArray();
	}

	public void Play()
	{
		if (sound == null)
			throw new ObjectDisposedException(nameof(IAudioPlayer));
		playing = true;
	}

	public void Stop()
	{
		playing = false;
	}

	public void Dispose()
	{
		Stop();
		sound = null;
	}
}

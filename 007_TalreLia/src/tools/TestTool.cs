/*
 * Recognizes test devices and test players from one fixed list of ids, each paired with a flag.
 * IsTestDevice compares the device's unique id, and on Windows also its machine GUID, and returns
 * the flag of the first matching entry. IsTestPlayerId matches only entries whose flag is true.
 */
using TalreLia.pages;
using TalreLia.utils;
using System.Collections.Generic;

namespace TalreLia.tools;

public static class TestTool
{
	private static readonly List<Pair<string, bool>> StoredDevices = new(5)
									{
										new Pair<string, bool>("1517940823", true),
										new Pair<string, bool>("1518240823", true),
										new Pair<string, bool>("2954848866", true),
										new Pair<string, bool>("C02TQB61HV29", true),
										new Pair<string, bool>("43e8e7aa-e922-4dcc-a897-ceac264b6019", true),
									};

	public static bool IsTestDevice()
	{
		var deviceId = BasePage.PlatformDependant.UniqueId;
		// On other platforms a device can match by UniqueId alone.
		var machineGuid = PlatformTool.IsWindows ? BasePage.PlatformDependant.MachineGuid : null;

		foreach (var pair in StoredDevices)
		{
			if ((pair.first is not null && pair.first.Equals(deviceId)) ||
				(machineGuid is not null && pair.first is not null && pair.first.Equals(machineGuid)))
			{
				return pair.second;
			}
		}

		return false;
	}

	/// <summary>
	/// True when the id is one of the test ids above.
	/// </summary>
	public static bool IsTestPlayerId(string playerId) => StoredDevices.Exists(pair => pair.second && pair.first == playerId);
}

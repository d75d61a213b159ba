// Stand-in for CommunityToolkit.Maui.Alerts.Toast and CommunityToolkit.Maui.Core's IToast /
// ToastDuration (package CommunityToolkit.Maui, not served here): a host without a screen shows a
// toast as one line on the console.
using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
	public enum ToastDuration
	{
		Short,
		Long
	}

	public interface IToast
	{
		Task Show(CancellationToken token = default);

		Task Dismiss(CancellationToken token = default);
	}
}

namespace CommunityToolkit.Maui.Alerts
{
	public class Toast : IToast
	{
		public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14)
		{
			return new Toast(message);
		}

		readonly string text;

		bool shown;

		Toast(string message)
		{
			text = message;
		}

		public Task Show(CancellationToken token = default)
		{
			shown = true;
			Console.WriteLine("Toast: " + text);
			return Task.CompletedTask;
		}

		public Task Dismiss(CancellationToken token = default)
		{
			if (shown)
				Console.WriteLine("Toast dismissed: " + text);
			shown = false;
			return Task.CompletedTask;
		}
	}
}

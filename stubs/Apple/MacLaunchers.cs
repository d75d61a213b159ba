// The host's part of the MAUI services the program calls to leave it: the browser, the mail
// composer and the launcher. There is no browser, mail program or viewer here: each address, mail
// or file the program asks to open is printed as one line, as the pages shown are.
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;

namespace UIKit
{
	internal sealed class MacBrowser : IBrowser
	{
		public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => MacLauncher.Print("browser: " + uri);
	}

	internal sealed class MacEmail : IEmail
	{
		public bool IsComposeSupported => true;

		public Task ComposeAsync(EmailMessage message) => MacLauncher.Print("mail: to " + string.Join(", ", message?.To ?? new()) +
			" \"" + message?.Subject + "\"" + string.Concat((message?.Attachments ?? new()).Select(attachment => " + " + attachment.FullPath)));
	}

	internal sealed class MacLauncher : ILauncher
	{
		internal static Task<bool> Print(string line)
		{
			Console.WriteLine(line);
			return Task.FromResult(true);
		}

		public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

		public Task<bool> OpenAsync(Uri uri) => Print("open: " + uri);

		public Task<bool> OpenAsync(OpenFileRequest request) => Print("open: " + request.File.FullPath);

		public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
	}
}

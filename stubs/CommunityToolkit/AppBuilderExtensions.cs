// Stand-in for CommunityToolkit.Maui's UseMauiCommunityToolkit (package CommunityToolkit.Maui, not
// served here): the toast and file saver of this stand-in need no registration.
using Microsoft.Maui.Hosting;

namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
	public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
	{
		return builder;
	}
}

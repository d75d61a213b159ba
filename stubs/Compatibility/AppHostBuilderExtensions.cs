// Stand-in for Microsoft.Maui.Controls.Compatibility.Hosting's UseMauiCompatibility (package
// Microsoft.Maui.Controls.Compatibility, not served here): the compatibility layouts the code
// names ship in Microsoft.Maui.Controls itself, so there are no renderers to register.
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui.Controls.Compatibility.Hosting;

public static class AppHostBuilderExtensions
{
	public static MauiAppBuilder UseMauiCompatibility(this MauiAppBuilder builder)
	{
		return builder;
	}
}

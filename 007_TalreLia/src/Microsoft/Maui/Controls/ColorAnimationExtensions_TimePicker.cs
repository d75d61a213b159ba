namespace Microsoft.Maui.Controls;

using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui;
using Microsoft.Maui.Animations;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

/// <summary>
/// Extension methods that add text color animation support to controls implementing ITextStyle.
/// </summary>
[ExcludeFromCodeCoverage]
[System.CodeDom.Compiler.GeneratedCode("CommunityToolkit.Maui.SourceGenerators.Generators.TextColorToGenerator", "1.0.0.0")]
static class ColorAnimationExtensions_TimePicker
{
	/// <summary>
	/// Animates the text color of an <see cref="TimePicker"/>, providing a short fade out and fade in effect.
	/// </summary>
	/// <param name="element">
	/// The <see cref="TimePicker"/> to be animated.
	/// </param>
	/// <param name="color">
	/// The new text color value.
	/// </param>
	/// <param name="rate">
	/// The rate (in FPS) of the animation. Default is 16.
	/// </param>
	/// <param name="length">
	/// The duration of the animation, in milliseconds. Default is 250.
	/// </param>
	/// <param name="easing">
	/// An <see cref="Easing"/> for the animation.
	/// </param>
	/// <param name="token">
	/// The <see cref="CancellationToken"/> to be monitored to determine if the animation must be canceled.
	/// </param>
	/// <returns>
	/// A task that represents the asynchronous animation. Returns a bool value that is true if the animation completes, false otherwise.
	/// </returns>
	public static Task<bool> TextColorTo(this TimePicker element, Color color, uint rate = 16, uint length = 250, Easing? easing = null, CancellationToken token = default)
	{
		ArgumentNullException.ThrowIfNull(element);
		ArgumentNullException.ThrowIfNull(color);

		if (element is null)
		{
			throw new ArgumentException($"Element must implement {nameof(ITextStyle)}", nameof(element));
		}

		var initialButton = element;
		if (initialButton.TextColor is null)
		{
			initialButton.TextColor = Colors.Transparent;
		}

		var animationCompletionSource = new TaskCompletionSource<bool>();

		try
		{
			var animation = new Animation();
			animation.Add(0, 1, CreateRedAnimation(element, color.Red));
			animation.Add(0, 1, CreateGreenAnimation(element, color.Green));
			animation.Add(0, 1, CreateBlueAnimation(element, color.Blue));
			animation.Add(0, 1, CreateAlphaAnimation(element, color.Alpha));

			animation.Commit(element, nameof(TextColorTo), rate, length, easing, (_, _) =>
			{
				animationCompletionSource.SetResult(true);
			});
		}
		catch (ArgumentException e)
		{
			Trace.WriteLine($"{e.GetType().Name} thrown in {typeof(ColorAnimationExtensions_TimePicker).FullName}: {e.Message}");
			animationCompletionSource.SetResult(false);
		}

		return animationCompletionSource.Task.WaitAsync(token);
	}

	internal static Animation CreateRedAnimation(TimePicker element, float targetRed) =>
		new(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);

	internal static Animation CreateGreenAnimation(TimePicker element, float targetGreen) =>
		new(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);

	internal static Animation CreateBlueAnimation(TimePicker element, float targetBlue) =>
		new(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);

	internal static Animation CreateAlphaAnimation(TimePicker element, float targetAlpha) =>
		new(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
}

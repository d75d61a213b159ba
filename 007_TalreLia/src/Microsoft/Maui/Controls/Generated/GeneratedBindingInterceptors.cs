/*
 * Decides whether a generated binding must also write values back from the target to the source,
 * based on the binding mode.
 */
namespace Microsoft.Maui.Controls.Generated;

/// <summary>
/// Contains compile-time generated interceptors for data binding optimization.
/// </summary>
[global::System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.BindingSourceGen, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "1.0.0.0")]
internal static class GeneratedBindingInterceptors
{
	/// <summary>
	/// When the mode is Default, the property's own DefaultBindingMode decides: Default on a
	/// property defaulting to TwoWay gives true, while on one defaulting to OneWay it gives false.
	/// </summary>
	static bool ShouldUseSetter(BindingMode mode, BindableProperty bindableProperty) =>
		mode is BindingMode.OneWayToSource or BindingMode.TwoWay ||
		(mode is BindingMode.Default &&
			bindableProperty.DefaultBindingMode is BindingMode.OneWayToSource or BindingMode.TwoWay);

	/// <summary>
	/// With no property to consult, Default counts as possibly writing back, so it returns true.
	/// </summary>
	static bool ShouldUseSetter(BindingMode mode) => mode is BindingMode.OneWayToSource or BindingMode.TwoWay or BindingMode.Default;
}

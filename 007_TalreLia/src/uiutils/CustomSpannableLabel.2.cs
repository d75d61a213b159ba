/*
 * Regular label subtype that adds no members of its own.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace TalreLia.uiutils;

public class CustomSpannableLabel : CustomRegularLabel {
}

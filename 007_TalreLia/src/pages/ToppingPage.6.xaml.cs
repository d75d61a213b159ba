/*
 * Declares, inside the topping page, a private three-way state for a word the user enters: top,
 * invalid or valid.
 */
using TalreLia.dialogs;
using TalreLia.save;
using TalreLia.tools;
using TalreLia.utils;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

namespace TalreLia.pages;

public partial class ToppingPage : TrainingPage, IToppingAndClassicLayout
{
    private enum UserWordState
    {
        IS_TOP,
        IS_INVALID,
        IS_VALID
    }
}

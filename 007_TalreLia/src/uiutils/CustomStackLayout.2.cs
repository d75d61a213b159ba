/*
 * StackLayout subtype used as the base of several layouts here.
 */
using TalreLia.pages;
using Microsoft.Maui.Controls;

namespace TalreLia.uiutils;

public class CustomStackLayout : StackLayout {
}

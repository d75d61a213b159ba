using TalreLia.pages;
using TalreLia.uiutils.skiaviews;
using Microsoft.Maui.Controls;

namespace TalreLia.uiutils;

public partial class MainGridLayout : Grid {
}

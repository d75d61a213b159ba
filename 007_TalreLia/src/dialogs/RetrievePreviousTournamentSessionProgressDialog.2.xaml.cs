/*
 * Code-behind for a progress dialog, with its layout defined in XAML and behaviour inherited from
 * ProgressDialog. The compilation attribute makes the XAML compile at build time, so markup errors
 * show up in the build rather than when the dialog opens.
 */
using System.Net.Http;
using System.Timers;

using TalreLia.data;
using TalreLia.dataaccess.header;
using TalreLia.dataaccess;
using TalreLia.dataaccess.inter;
using TalreLia.datautils;
using TalreLia.logic;
using TalreLia.logic.tournament.progress;
using TalreLia.language;
using TalreLia.syncdata;
using TalreLia.sounds;
using TalreLia.uiutils;
using TalreLia.uiutils.tilelayout;
using TalreLia.Utils;
using TalreLia.web;
using TalreLia.dialogs;
using TalreLia.datautils.dataversion;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.PlatformConfiguration.WindowsSpecific;
using Microsoft.Maui.Controls.Xaml;
using Newtonsoft.Json;
using SkiaSharp;
using Path = System.IO.Path;
using Stream = System.IO.Stream;
using LanguageDetector = TalreLia.language.LanguageDetector;
using TextAlignment = TalreLia.dialogs.TextAlignment;

namespace TalreLia.dialogs;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RetrievePreviousTournamentSessionProgressDialog : ProgressDialog {
    /// <summary>
    /// The constructor adds nothing of its own; everything else comes from the base class.
    /// </summary>
    public RetrievePreviousTournamentSessionProgressDialog() {
        // Builds the visual tree declared in the paired XAML file and binds its named elements;
        // those fields are null until this call returns.
        InitializeComponent();
    }
}

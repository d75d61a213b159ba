using System.Collections.Concurrent;
using Microsoft.Maui.Controls.Shapes;
using Color = Microsoft.Maui.Graphics.Color;

namespace TalreLia.dialogs;

public partial class ExportGameResultsProgressDialog : ProgressDialog
{
}

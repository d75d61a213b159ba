using TalreLia.tools;

namespace TalreLia.MacOS.tools
{
	/// <summary>
	/// The TalreLia variant of the macOS file tool; it only names the app.
	/// </summary>
	public class MacTalreLiaFileTool : MacFileTool
	{
		protected override AppEnum App => AppEnum.TalreLia;
	}
}

// Stand-in for CommunityToolkit.Maui.Storage's FileSaver (package CommunityToolkit.Maui, not served
// here): with no save dialog on this host, the file goes under the given folder, or else the
// user's documents folder, under the proposed name.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CommunityToolkit.Maui.Storage;

public interface IFileSaver
{
	Task<FileSaverResult> SaveAsync(string initialPath, string fileName, Stream stream, CancellationToken cancellationToken = default);
}

public record FileSaverResult(string FilePath, Exception Exception)
{
	public bool IsSuccessful => Exception == null;
}

public class FileSaver : IFileSaver
{
	public static IFileSaver Default { get; } = new FileSaver();

	public async Task<FileSaverResult> SaveAsync(string initialPath, string fileName, Stream stream, CancellationToken cancellationToken = default)
	{
		try
		{
			var folder = string.IsNullOrEmpty(initialPath) ? Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) : initialPath;
			if (string.IsNullOrEmpty(folder))
				folder = Directory.GetCurrentDirectory();
			Directory.CreateDirectory(folder);
			var path = Path.Combine(folder, fileName);
			await using var file = File.Create(path);
			await stream.CopyToAsync(file, cancellationToken);
			return new FileSaverResult(path, null);
		}
		catch (Exception ex)
		{
			return new FileSaverResult(null, ex);
		}
	}
}

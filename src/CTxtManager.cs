using System.IO;

/// <summary>
/// Plain UTF-8 text files.
/// </summary>
public static class CTxtManager
{
	/// <summary>
	/// Null when the file does not exist.
	/// </summary>
	public static string Read(string aPath)
	{
		return File.Exists(aPath) ? File.ReadAllText(aPath) : null;
	}

	/// <summary>
	/// Creates the file's folder when it is missing.
	/// </summary>
	public static void Write(string aPath, string aText)
	{
		string dir = Path.GetDirectoryName(aPath);
		if (!string.IsNullOrEmpty(dir))
			Directory.CreateDirectory(dir);
		File.WriteAllText(aPath, aText);
	}
}

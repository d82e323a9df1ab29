/// <summary>
/// Reading of comma-separated tables: the characters trimmed from both ends of a field.
/// </summary>
public static class CSVReader
{
	/// <summary>
	/// A quoted field loses its quotes, so commas inside quotes stay in the value.
	/// </summary>
	public static readonly char[] TRIM_CHARS = { '"' };
}

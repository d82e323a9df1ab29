using SimpleJSON;

public static class CJSonReader
{
	/// <summary>
	/// Null when the file is missing or is not JSON.
	/// </summary>
	public static JSONNode Load(string aPath)
	{
		string text = CTxtManager.Read(aPath);
		if (text == null)
			return null;
		try
		{
			return JSON.Parse(text);
		}
		catch (System.Text.Json.JsonException)
		{
			return null;
		}
	}
}

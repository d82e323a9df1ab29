using UnityEngine;
using System.IO;
using System.Text.Json;

/// <summary>
/// Keeps the options and the other saved objects as files under Application.persistentDataPath, one
/// file per name. A missing or unreadable file leaves the caller's data as it was.
/// </summary>
public static class CSaveLoad
{
	private const string OPTIONS_SAVE = "options";
	private const string EXTENSION = ".pgd";

	private static readonly JsonSerializerOptions _serializerOptions = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };

	public static COptions options = new COptions();

	/// <summary>
	/// Defaults (COptions.SetDefaults) when nothing was saved yet.
	/// </summary>
	public static void LoadOptions()
	{
		COptions loaded = null;
		Load(ref loaded, OPTIONS_SAVE);
		options = loaded ?? new COptions();
	}

	public static void SaveOptions()
	{
		Save(options, OPTIONS_SAVE);
	}

	public static void Load<T>(ref T aData, string aName)
	{
		string path = GetPath(aName);
		if (!File.Exists(path))
			return;

		T data = Deserialize<T>(File.ReadAllBytes(path));
		if (data != null)
			aData = data;
	}

	public static void Save<T>(T aData, string aName)
	{
		string path = GetPath(aName);
		CGameConstants.CheckAndCreateDir(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, Serialize(aData));
	}

	public static byte[] Serialize<T>(T aData)
	{
		return JsonSerializer.SerializeToUtf8Bytes(aData, _serializerOptions);
	}

	/// <summary>
	/// default(T) for an empty or unreadable buffer.
	/// </summary>
	public static T Deserialize<T>(byte[] aBytes)
	{
		if (aBytes == null || aBytes.Length == 0)
			return default(T);

		try
		{
			return JsonSerializer.Deserialize<T>(aBytes, _serializerOptions);
		}
		catch (JsonException)
		{
			return default(T);
		}
	}

	private static string GetPath(string aName)
	{
		return Path.Combine(Application.persistentDataPath, aName + EXTENSION);
	}
}

using System.IO;
using Newtonsoft.Json;

/// <summary>
/// Serializes objects (decks, combo lists) to JSON strings and files, and back.
/// A file that does not exist deserializes to the type's default (null for classes).
/// </summary>
public static class StorageConstants
{
	//Joined as Application.streamingAssetsPath + relativePathDecks + deckName
	public static string relativePathDecks = "/Decks/";

	public static string SerializeObject(object obj)
	{
		return JsonConvert.SerializeObject(obj);
	}

	//The template only gives the type to read
	public static object DeserializeObject(string data, object template)
	{
		return JsonConvert.DeserializeObject(data, template.GetType());
	}

	//Read only files shipped with the game (under streamingAssetsPath)
	public static T DeserializeObjectFromStore<T>(string fullPath)
	{
		return DeserializeObjectFromFile<T>(fullPath);
	}

	//Files the game wrote (under persistentDataPath)
	public static T DeserializeObjectFromPersistentStore<T>(string fullPath)
	{
		return DeserializeObjectFromFile<T>(fullPath);
	}

	public static void SerializeAndStoreObject(object obj, string fullPath)
	{
		string folder = Path.GetDirectoryName(fullPath);
		if(!string.IsNullOrEmpty(folder))
		{
			Directory.CreateDirectory(folder);
		}
		File.WriteAllText(fullPath, SerializeObject(obj));
	}

	static T DeserializeObjectFromFile<T>(string fullPath)
	{
		if(!File.Exists(fullPath))
		{
			return default(T);
		}
		return JsonConvert.DeserializeObject<T>(File.ReadAllText(fullPath));
	}
}

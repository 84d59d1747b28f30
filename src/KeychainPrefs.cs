/*
 * Stores key–value settings in two places: a dictionary cache, and individual PlayerPrefs entries.
 * The cache is written as BSON, Base64-encoded, under the PlayerPrefs key "DATA". Reads check the
 * cache first and fall back to the individual entries, so a value held only in PlayerPrefs is
 * still found. Setters and deletes mark the cache dirty, and Save serializes it only when dirty,
 * also handing the raw BSON bytes to CloudSaveManager. WriteFromCloud goes the other way: it
 * replaces the cache with downloaded bytes and mirrors them into PlayerPrefs before saving.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

public static class KeychainPrefs
{
    private const string SERIALIZED_KEY = "DATA";

    /// <summary>
    /// Every setter and delete sets this, and Save clears it once the cache is written. While it is
    /// false, Save skips serialization.
    /// </summary>
    private static bool _isSerializerDirty = false;
    private static bool _canInteruptCloud = true;
    /// <summary>
    /// Null until first accessed, when the SerializedData getter loads it. WriteFromCloud replaces
    /// it outright.
    /// </summary>
    private static Dictionary<string, object> _cache;

    /// <summary>
    /// The serialized data. If no cache exists, allows the setting of new keys only through SetX functions.
    /// </summary>
    /// <value>The serialized data.</value>
    private static Dictionary<string, object> SerializedData
    {
        get
        {
            // On first access the stored Base64 string is decoded. A missing key gives null and
            // unreadable data fails inside deserialize, which returns null in both cases, so an
            // empty dictionary is used instead.
            if (_cache == null)
            {
                string storedString = PlayerPrefs.GetString(SERIALIZED_KEY, null);
                _cache = deserialize(storedString);
                if (_cache == null)
                {
                    _cache = new Dictionary<string, object>();
                }
            }
            return _cache;
        }
    }

    /// <summary>
    /// Deletes all keys.
    /// </summary>
    public static void DeleteAll()
    {
        // The cache is cleared and marked dirty, so the next Save writes an empty dictionary back
        // under "DATA", which PlayerPrefs.DeleteAll has just removed.
        _isSerializerDirty = true;
        SerializedData.Clear();
        PlayerPrefs.DeleteAll();
    }

    public static void DeleteAllKeychain()
    {
    }

    /// <summary>
    /// Deletes the key.
    /// </summary>
    /// <param name="key">Key.</param>
    public static void DeleteKey(string key)
    {
        // The key is removed from both stores, so neither the cache nor the PlayerPrefs fallback
        // can return it.
        _isSerializerDirty = true;
        SerializedData.Remove(key);
        PlayerPrefs.DeleteKey(key);//for currency migration reasons only
    }

    /// <summary>
    /// Gets the float.
    /// </summary>
    /// <returns>The float.</returns>
    /// <param name="key">Key.</param>
    public static float GetFloat(string key)
    {
        return GetFloat(key, 0.0f);
    }

    /// <summary>
    /// Gets the float.
    /// </summary>
    /// <returns>The float.</returns>
    /// <param name="key">Key.</param>
    /// <param name="defaultValue">Default value.</param>
    public static float GetFloat(string key, float defaultValue)
    {
        // Only a boxed float in the cache is returned directly. Any other cached type, such as a
        // double, falls through to the PlayerPrefs copy.
        if (SerializedData.ContainsKey(key) && SerializedData[key] is float)
        {
            return (float)SerializedData[key];
        }
        else if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }
        return defaultValue;
    }

    /// <summary>
    /// Gets the int.
    /// </summary>
    /// <returns>The int.</returns>
    /// <param name="key">Key.</param>
    public static int GetInt(string key)
    {
        return GetInt(key, 0);
    }

    /// <summary>
    /// Gets the int.
    /// </summary>
    /// <returns>The int.</returns>
    /// <param name="key">Key.</param>
    /// <param name="defaultValue">Default value.</param>
    public static int GetInt(string key, int defaultValue)
    {
        // A cached int is returned as is, and a long is narrowed with values above int.MaxValue
        // clamped, e.g. 3000000000 becomes 2147483647. Any other cached type falls through to
        // PlayerPrefs.
        if (SerializedData.ContainsKey(key))
        {
            if (SerializedData[key] is int)
            {
                return (int)SerializedData[key];
            }
            if (SerializedData[key] is long)
            {
                if ((long)SerializedData[key] > (long)int.MaxValue)
                {
                    return int.MaxValue;
                }
                else
                {
                    return Convert.ToInt32(SerializedData[key]);
                }
            }
        }
        if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }
        return defaultValue;
    }

    /// <summary>
    /// Gets the string.
    /// </summary>
    /// <returns>The string.</returns>
    /// <param name="key">Key.</param>
    public static string GetString(string key)
    {
        return GetString(key, string.Empty);
    }

    /// <summary>
    /// Gets the string.
    /// </summary>
    /// <returns>The string.</returns>
    /// <param name="key">Key.</param>
    /// <param name="defaultValue">Default value.</param>
    public static string GetString(string key, string defaultValue)
    {
        // A cached value that is not a string is ignored in favour of the PlayerPrefs entry.
        if (SerializedData.ContainsKey(key) && SerializedData[key] is string)
        {
            return (string)SerializedData[key];
        }
        else if (PlayerPrefs.HasKey(key))
        {
            return PlayerPrefs.GetString(key, defaultValue);
        }
        return defaultValue;
    }

    /// <summary>
    /// Determines whether this instance has key the specified key.
    /// </summary>
    /// <returns><c>true</c> if this instance has key the specified key; otherwise, <c>false</c>.</returns>
    /// <param name="key">Key.</param>
    public static bool HasKey(string key)
    {
        // True if the key is in either store, so a key known only to PlayerPrefs counts as
        // present.
        if (SerializedData.ContainsKey(key))
        {
            return true;
        }
        else if (PlayerPrefs.HasKey(key))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Save this instance.
    /// </summary>
    public static void Save(bool fromPause = false)
    {
        // This overload always includes the cloud save; the private overload takes a flag for it.
        Save(true, fromPause);
    }

    /// <summary>
    /// Save this instance.
    /// </summary>
    private static void Save(bool includeCloud, bool fromPause)
    {
        //Only if there were changes
        if (_isSerializerDirty)
        {
            // The running session time goes into the cache just before the bytes are taken. That
            // way the saved snapshot and the TimeSpan passed to the cloud both carry the latest
            // total.
            if (KeychainPrefsAutoSave.Instance != null)//check this as close to the save save as possible.
            {
                SetFloat("totalSessionTime", KeychainPrefsAutoSave.Instance.CurrentTotalRunningTime);
            }

            // If BSON writing fails, this is null, serialize returns null, and the previous "DATA"
            // string is kept.
            byte[] saveData = getCachedBytes();
            string serialized = serialize(saveData);
            if ((serialized != null) && (serialized.Length > 0))
            {
                PlayerPrefs.SetString(SERIALIZED_KEY, serialized);
            }
            PlayerPrefs.Save();
            // This runs after the SetFloat above, which sets the flag again, so the flag ends up
            // false.
            _isSerializerDirty = false;

            if (includeCloud)
            {
                // The cloud gets the same raw BSON bytes rather than the Base64 string, plus the
                // total session time in seconds.
                CloudSaveManager.SaveGame(saveData, TimeSpan.FromSeconds(GetFloat("totalSessionTime", 0.0f)), fromPause);
            }
        }
        // PlayerPrefs is flushed even when nothing was dirty, so the individual entries written by
        // setters still reach disk.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Sets the float.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="value">Float value.</param>
    public static void SetFloat(string key, float value)
    {
        SerializedData[key] = value;
        _isSerializerDirty = true;
        PlayerPrefs.SetFloat(key, value);//for currency migration reasons only
    }

    /// <summary>
    /// Sets the int.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="value">Int value.</param>
    public static void SetInt(string key, int value)
    {
        SerializedData[key] = value;
        _isSerializerDirty = true;
        PlayerPrefs.SetInt(key, value);//for currency migration reasons only
    }

    /// <summary>
    /// Sets the string.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="value">String value.</param>
    public static void SetString(string key, string value)
    {
        SerializedData[key] = value;
        _isSerializerDirty = true;
        PlayerPrefs.SetString(key, value);//for currency migration reasons only
    }

    public static void WriteFromCloud(byte[] rawData)
    {
        // Data that fails to decode, or decodes to an empty dictionary, is only logged as an error
        // and leaves the local cache untouched.
        Dictionary<string, object> cloudCache = deserialize(rawData);
        if ((cloudCache != null) && (cloudCache.Count > 0))
        {
            trace("WriteFromCloud", "Writing", false);
            // The downloaded dictionary becomes the whole cache. Keys missing from it are not
            // removed from PlayerPrefs, so getters can still fall back to them.
            _cache = cloudCache;
            _isSerializerDirty = true;

            foreach (string key in _cache.Keys)
            {
                object val = _cache[key];
                if (val is int)
                {
                    PlayerPrefs.SetInt(key, (int)val);
                }
                else if (val is long)
                {
                    // Same clamping as GetInt: longs above int.MaxValue are stored as
                    // int.MaxValue.
                    if ((long)val > (long)int.MaxValue)
                    {
                        PlayerPrefs.SetInt(key, int.MaxValue);
                    }
                    else
                    {
                        PlayerPrefs.SetInt(key, Convert.ToInt32(val));
                    }
                }
                else if (val is float)
                {
                    PlayerPrefs.SetFloat(key, (float)val);
                }
                else if (val is double)
                {
                    // Doubles are clamped into float range before narrowing, e.g. 1e40 is stored
                    // as float.MaxValue.
                    double dval = (double)val;
                    if (dval > (double)float.MaxValue)
                    {
                        PlayerPrefs.SetFloat(key, float.MaxValue);
                    }
                    else if (dval < (double)float.MinValue)
                    {
                        PlayerPrefs.SetFloat(key, float.MinValue);
                    }
                    else
                    {
                        PlayerPrefs.SetFloat(key, Convert.ToSingle(dval));
                    }
                }
                else if (val is string)
                {
                    PlayerPrefs.SetString(key, (string)val);
                }
            }
            // This resolves to the public overload, so fromPause is true and the freshly written
            // data is also sent back through CloudSaveManager.
            Save(true);
        }
        else
        {
            trace("WriteFromCloud", "Null Or Empty", true);
        }
    }

    //***************************************************
    // DATA

    //			-----		Serialization		-----
    private static string serialize(byte[] bytes)
    {
        // Null bytes give null, which Save treats as nothing to store.
        if (bytes != null)
        {
            string serializedString = Convert.ToBase64String(bytes);
            return serializedString;
        }

        return null;
    }

    /// <summary>
    /// Writes the whole cache as one BSON document through Json.NET. Any exception is swallowed and
    /// null is returned.
    /// </summary>
    private static byte[] getCachedBytes()
    {
        try
        {
            byte[] bytes;
            using (MemoryStream stream = new MemoryStream())
            {
                using (BsonWriter writer = new BsonWriter(stream))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.Serialize(writer, SerializedData);
                }
                bytes = stream.ToArray();
            }
            return bytes;
        }
        catch (Exception)
        {
        }

        return null;
    }

    /// <summary>
    /// Decodes the Base64 text stored under "DATA". Null or malformed input throws inside the try
    /// and yields null.
    /// </summary>
    private static Dictionary<string, object> deserialize(string str)
    {
        try
        {
            byte[] bytes = Convert.FromBase64String(str);
            return deserialize(bytes);
        }
        catch (Exception)
        {
        }
        return null;
    }

    /// <summary>
    /// Reads a BSON document back into a string-keyed dictionary. On any failure, including null
    /// bytes, it returns null rather than throwing.
    /// </summary>
    private static Dictionary<string, object> deserialize(byte[] bytes)
    {
        try
        {
            Dictionary<string, object> result;
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                stream.Seek(0, SeekOrigin.Begin);
                using (BsonReader reader = new BsonReader(stream))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    result = serializer.Deserialize<Dictionary<string, object>>(reader);
                }
            }
            return result;
        }
        catch (Exception)
        {
        }

        return null;
    }

    private static void trace(string category, string status, bool isError)
    {
        // Messages look like "[GSM]::[WriteFromCloud]==Writing". Errors go to the error log level
        // and everything else to debug.
        var message = "[GSM]::[" + category + "]==" + status;
        if (isError)
        {
            GooglePlayGames.OurUtils.Logger.e(message);
        }
        else
        {
            GooglePlayGames.OurUtils.Logger.d(message);
        }
    }
}

/*
 * Shared helpers for number and money formatting, Unix time, typed parsing of strings, clamped
 * array access, reading two-column tab-separated text into a dictionary, and saving or loading
 * objects as UTF-8 JSON files under the persistent data folder. TrySet and TSV_2_Dictionary feed
 * strings into Parse. ReadFromFile and WriteToFile pair up through GetPersistentFilePath and the
 * InlineEncrypt and InlineDecrypt byte steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public static class BRAVOLIA_Utils
{

    public const int SCREEN_WIDTH = 640;    // pixel width for prefered screen
    public const int SCREEN_HEIGHT = 1136;  // pixel height for prefered screen

    private const string MONEY_TEXT_TEMPLATE = "{0} <color={1}><size=30>{2}</size></color>";
    static bool REDUCE_MONEY_TEXT = false;

    public const long THOUSAND = 1000;
    public const long MILLION = 1000000;
    public const long BILLION = 1000000000;
    public const long TRILLION = 1000000000000;
    public const long QUADRILLION = 1000000000000000;
    public const long QUINTILLION = 1000000000000000000;

    public static string FormatNumber(long value)
    {
        // The N0 format groups digits and shows no decimals, using separators from the current
        // culture.
        return FormatMoney(value, "{0:N0}");
    }
    
    public static long CurrentEpoch 
    {
        // Whole seconds since the Unix epoch; the cast to long drops the fractional part.
        get { return (long) (DateTime.UtcNow - new DateTime (1970, 1, 1)).TotalSeconds ; }
    }

    /// <summary>
    /// The default C0 template formats the value as currency in the current culture with no
    /// decimals.
    /// </summary>
    public static String FormatMoney(long value, string template = "{0:C0}")
    {

        var text = String.Format(template, value);
        // While REDUCE_MONEY_TEXT is false, every call returns the plain formatted text.
        // Otherwise, values above a million get a coloured K, M, B, T or Q suffix after that same
        // text, checked from the largest threshold down, so 2,000,000,000 matches the billion
        // check and gets M.
        if (!REDUCE_MONEY_TEXT)
            return text;


        if (value > QUINTILLION)
        {
            value /= QUADRILLION;
            return String.Format(MONEY_TEXT_TEMPLATE, text, "#5555FF", "Q");

        }

        if (value > QUADRILLION)
        {
            value /= TRILLION;
            return String.Format(MONEY_TEXT_TEMPLATE, text, "#5555FF", "T");
        }

        if (value > TRILLION)
        {
            value /= BILLION;
            return String.Format(MONEY_TEXT_TEMPLATE, text, "#5555FF", "B");
        }

        if (value > BILLION)
        {
            value /= MILLION;
            return String.Format(MONEY_TEXT_TEMPLATE, text, "#5555FF", "M");
        }

        if (value > MILLION)
        {
            value /= THOUSAND;
            return String.Format(MONEY_TEXT_TEMPLATE, text, "#5555FF", "K");
        }

        return text;
    }

    /// <summary>
    /// Returns target unchanged when the dictionary is null, the key is null or empty, or the key
    /// is absent. Otherwise target becomes the parsed value, with its old value kept as the
    /// fallback if parsing fails.
    /// </summary>
    public static T TrySet<T>(this Dictionary<string, string> dict, string key, ref T target)
    {
        if (dict == null)
            return target;

        if (String.IsNullOrEmpty(key))
            return target;

        string str;
        if (!dict.TryGetValue(key, out str))
            return target;

        target = Parse<T>(str, target);
        return target;
    }

    /// <summary>
    /// Clamps rather than throws: an index below 0 becomes 0, one past the end becomes the last
    /// index, and then a positive max caps it. Example: five items, index 9 and max 2 give 4, then
    /// 2. A max of 0 or less is ignored, and a null or empty array logs a warning and returns
    /// default(T).
    /// </summary>
    public static T Get<T>(T[] arr, int index, int max = -1)
    {
        if (arr == null || arr.Length == 0)
        {
            Debug.LogWarning("Array should not be null or empty!");
            return default(T);
        }
        if (index < 0)
            index = 0;

        if (index > arr.Length - 1)
            index = arr.Length - 1;

        if (max > 0 && index > max)
            index = max;

        return arr[index];
    }

    public static Dictionary<string, string> TSV_2_Dictionary(string data)
    {
        Dictionary<string, string> o = new Dictionary<string, string>();

        if (String.IsNullOrEmpty(data))
            return o;

        string[] lines = data.Split('\n');

        // Starts at 1, so the first line is never read as data; the i in the warnings is this
        // zero-based line index.
        for (int i = 1, L = lines.Length; i < L; ++i)
        {
            string line = lines[i].Trim();

            if (String.IsNullOrEmpty(line))
                continue;

            // Only the first two columns are used and extra columns are ignored; for a repeated
            // key the first occurrence wins.
            string[] w = line.Split('\t');

            if (w.Length < 2)
            {
                Debug.LogWarning("Invalid line value - must contains data in 2 column:\n" + line);
                continue;
            }

            if (String.IsNullOrEmpty(w[0]))
            {
                Debug.LogWarning("Invalid key found at line " + i);
                continue;
            }

            if (o.ContainsKey(w[0]))
            {
                Debug.LogWarning("Duplicated key found at line " + i + " : " + w[0]);
                continue;
            }

            o.Add(w[0], w[1]);
        }

        return o;
    }

    public static T Parse<T>(this string value)
    {
        return Parse(value, default(T));
    }

    public static T Parse<T>(this string value, T defaultValue)
    {
        var t = typeof(T);

        if (String.IsNullOrEmpty(value))
        {
            Debug.LogWarning("Parse fail! - value should not be null or empty! - type: " + t);
            return defaultValue;
        }

        if (t == typeof(string))
            return (T)(object)value;

        // Commas are stripped before any numeric parse, so "1,234" reads as 1234; strings return
        // before this step and keep their commas.
        value = value.Replace(",", String.Empty);

        if (t == typeof(int))
        {
            int o;
            if (Int32.TryParse(value, out o))
                return (T)(object)o;

            Debug.LogWarning("Parse fail! - invalid value " + value + " of type " + t);
            return defaultValue;
        }

        if (t == typeof(uint))
        {
            uint o;
            if (UInt32.TryParse(value, out o))
                return (T)(object)o;

            Debug.LogWarning("Parse fail! - invalid value " + value + " of type " + t);
            return defaultValue;
        }

        if (t == typeof(long))
        {
            long o;
            if (Int64.TryParse(value, out o))
                return (T)(object)o;

            Debug.LogWarning("Parse fail! - invalid value " + value + " of type " + t);
            return defaultValue;
        }

        if (t == typeof(ulong))
        {
            ulong o;
            if (UInt64.TryParse(value, out o))
                return (T)(object)o;

            Debug.LogWarning("Parse fail! - invalid value " + value +" of type " + t);
            return defaultValue;
        }

        if (t == typeof(float))
        {
            float o;
            if (Single.TryParse(value, out o))
                return (T)(object)o;

            Debug.LogWarning("Parse fail! - invalid value " + value + " of type "+ t);
            return defaultValue;
        }

        if (t == typeof(double))
        {
            double o;
            if (Double.TryParse(value, out o))
                return (T)(object)o;

            Debug.LogWarning("Parse fail! - invalid value " + value  + " of type "+ t);
            return defaultValue;
        }

        if (t == typeof(decimal))
        {
            decimal o;
            if (Decimal.TryParse(value, out o))
                return (T)(object)o;

            Debug.LogWarning("Parse fail! - invalid value " + value  + " of type "+ t);
            return defaultValue;
        }

        // Types other than string and the seven numeric types above fall through to defaultValue
        // without a warning.
        return defaultValue;
    }

    public static string GetPersistentFilePath(string fileName, bool createFolder = true)
    {
        string dir = Application.persistentDataPath;

        // With createFolder false, the folder is not checked and the path is returned whether or
        // not it exists.
        if (createFolder && !Directory.Exists(dir))
            Directory.CreateDirectory(dir);

        return String.Format("{0}/{1}", dir, fileName);
    }

    /// <summary>
    /// Returns the array it is given, so the bytes on disk are the UTF-8 JSON as it stands.
    /// InlineDecrypt mirrors this, and the two must stay inverses of each other for ReadFromFile to
    /// work.
    /// </summary>
    public static byte[] InlineEncrypt(byte[] source)
    {
        return source;
    }

    public static byte[] InlineDecrypt(byte[] data)
    {
        return data;
    }

    /// <summary>
    /// Returns false if the write throws and true otherwise; the saved form is whatever
    /// JsonUtility.ToJson produces for T's serializable fields.
    /// </summary>
    public static bool WriteToFile<T>(T data, string fileName)
                                    where T : class, new()
    {
        var path = GetPersistentFilePath(fileName);

        var json = JsonUtility.ToJson(data);
        var raw = System.Text.Encoding.UTF8.GetBytes(json);

        try
        {
            File.WriteAllBytes(path, InlineEncrypt(raw));
        }
        catch (Exception e)
        {
            Debug.LogWarning("File existed but can not read: " + path + "\n" + e);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns null when the file is missing, unreadable, not valid UTF-8 or not valid JSON.
    /// BRAVOLIA_PlayerT treats null as a new player.
    /// </summary>
    public static T ReadFromFile<T>(string fileName)
                                    where T : class, new()
    {
        var path = GetPersistentFilePath(fileName);

        if(!File.Exists(path))
            return null;

        byte[] raw = null;
        string json = null;

        // Each stage has its own try, so the warning names the step that failed: read, UTF-8
        // decode or JSON parse.
        try
        {
            raw = File.ReadAllBytes(path);
        }
        catch (Exception e)
        {
            Debug.LogWarning("File existed but can not read: " + path + "\n" + e);
            return null;
        }

        try
        {
            json = System.Text.Encoding.UTF8.GetString(InlineDecrypt(raw));
        }
        catch (Exception e)
        {
            Debug.LogWarning("File content error - invalid UTF8-Encoding: " + path + "\n" + e);
            return null;
        }

        try
        {
            var t = JsonUtility.FromJson<T>(json);
            return t;
        }
        catch (Exception e)
        {
            Debug.LogWarning("JSON Parse error: " + path + "\n" + e);
            return null;
        }
    }


}

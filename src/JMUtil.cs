using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public static class JMUtil
{
    const uint ValueKey = 0x5A3C96E1;
    const uint CheckKey = 0x1F2E3D4C;

    /// <summary>
    /// 16 lowercase hex digits: the value masked, then a check part made from the value, so the
    /// text holds no ',' or '-' even for a negative value.
    /// </summary>
    public static string EncryptInt(int value)
    {
        uint masked = (uint)value ^ ValueKey;
        uint check = ((uint)value * 2654435761u) ^ CheckKey;
        return masked.ToString("x8") + check.ToString("x8");
    }

    /// <summary>
    /// Gives defaultValue for an empty string or one whose check part does not match its value.
    /// </summary>
    public static int DecryptInt(string value, int defaultValue)
    {
        uint masked, check;
        if (value == null || value.Length != 16)
            return defaultValue;

        if (!uint.TryParse(value.Substring(0, 8), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out masked) ||
            !uint.TryParse(value.Substring(8, 8), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out check))
            return defaultValue;

        uint plain = masked ^ ValueKey;
        if (((plain * 2654435761u) ^ CheckKey) != check)
            return defaultValue;

        return (int)plain;
    }

    /// <summary>
    /// Lowercase hex of the MD5 of the UTF-8 bytes, as the server signs.
    /// </summary>
    public static string MD5(string input)
    {
        return Convert.ToHexStringLower(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(input)));
    }

    public static string Base64Decode(string input)
    {
        try
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(input));
        }
        catch (FormatException)
        {
            return string.Empty;
        }
    }

    public static int StrToInteger(string s, int defaultValue)
    {
        int result;
        if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            return result;
        return defaultValue;
    }

    public static string GenerateUniqueId(int length)
    {
        string id = string.Empty;
        while (id.Length < length)
            id += Guid.NewGuid().ToString("N");
        return id.Substring(0, length);
    }

    public static string GetDeviceId()
    {
        return GetStoredId("jmid");
    }

    public static string GetAdvertisingId()
    {
        return GetStoredId("advertid");
    }

    public static string GetVendorId()
    {
        return GetStoredId("vendorid");
    }

    /// <summary>
    /// Made on first use and kept in PlayerPrefs under the form field's name.
    /// </summary>
    static string GetStoredId(string key)
    {
        string id = PlayerPrefs.GetString(key, string.Empty);
        if (id == string.Empty)
        {
            id = GenerateUniqueId(32);
            PlayerPrefs.SetString(key, id);
            PlayerPrefs.Save();
        }
        return id;
    }

    /// <summary>
    /// "iOS" as LevelCompleteShare writes it, "Android", else the platform's own name.
    /// </summary>
    public static string GetPlatformTitle()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            return "iOS";
        if (Application.platform == RuntimePlatform.Android)
            return "Android";
        return Application.platform.ToString();
    }

    public static string GetPictureURL(string userId, int width, int height)
    {
        return "https://graph.facebook.com/" + userId + "/picture?width=" + width + "&height=" + height;
    }

    /// <summary>
    /// The top-level fields of the /me answer: strings as they are, other values as their JSON text.
    /// </summary>
    public static Dictionary<string, string> DeserializeJSONProfile(string json)
    {
        Dictionary<string, string> profile = new Dictionary<string, string>();
        try
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                if (document.RootElement.ValueKind != JsonValueKind.Object)
                    return profile;

                foreach (JsonProperty property in document.RootElement.EnumerateObject())
                {
                    if (property.Value.ValueKind == JsonValueKind.String)
                        profile[property.Name] = property.Value.GetString();
                    else
                        profile[property.Name] = property.Value.GetRawText();
                }
            }
        }
        catch (JsonException)
        {
        }
        return profile;
    }

    /// <summary>
    /// The round crop of the downloaded picture (h wide, w high, as the caller passes width then
    /// height): pixels within r of (cx, cy) are kept, the rest made clear.
    /// </summary>
    public static Texture2D CalculateTexture(int h, int w, float r, float cx, float cy, Texture2D sourceTex)
    {
        Texture2D result = new Texture2D(h, w);
        for (int x = 0; x < h; x++)
        {
            for (int y = 0; y < w; y++)
            {
                float dx = x - cx, dy = y - cy;
                result.SetPixel(x, y, dx * dx + dy * dy <= r * r ? sourceTex.GetPixel(x, y) : Color.clear);
            }
        }
        result.Apply();
        return result;
    }
}

/*
 * Keeps a static string-to-string table; SetConfig adds or overwrites an entry and logs it, and
 * the getters throw instead of returning a default when a key is absent.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class CGlobalConfig {
    private static Dictionary<string, string> m_dicConfigs = new Dictionary<string, string>();
    public static void SetConfig(string key, string value) {
        Debug.Log(key + " - " + value);
        if (m_dicConfigs.ContainsKey(key)) {
            m_dicConfigs[key] = value;
        } else {
            m_dicConfigs.Add(key, value);
        }
    }

    public static string GetConfig(string key) {
        string outs = string.Empty;

        if (!m_dicConfigs.TryGetValue(key, out outs)) {
            throw new Exception("Get Config: key not exists");
        }

        return outs;
    }

    public static int GetConfigAsInt(string key) {
        int outs = 0;
        // Throws when the key is missing (from GetConfig) or when its text is not a whole number.
        if (!int.TryParse(GetConfig(key), out outs)) {
            throw new Exception("Get Config as int: could not convert to int");
        }
        return outs;
    }
}

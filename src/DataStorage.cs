/*
 * Wraps Unity PlayerPrefs behind one instance with shared key names, so the settings and login
 * screens read and write the same persisted entries. Each getter returns its default when the key
 * has never been set.
 */
using UnityEngine;

class DataStorage {

    public const string KEY_SOUND_VOLUME = "soundVolume";
    public const string KEY_MUSIC_VOLUME = "musicVolume";
    public const string KEY_PLAYER_NAME = "playerName";
    public const string KEY_MOUSE_SENSITIVITY = "mouseSensitivity";
    public const string KEY_MOUSE_INVERTED = "mouseInverted";
    public const string KEY_FULLSCREEN = "fullscreen";
    public const string KEY_PLAYER_MODEL = "model";
    public const string KEY_PLAYER_SKIN = "skin";

    public const string KEY_USERNAME = "username";
    public const string KEY_PASSWORD = "password";

    public const string KEY_STORE_PASSWORD = "store_password";

    public string GetString(string key, string defaultValue) {
        return PlayerPrefs.GetString(key, defaultValue);
    }
    public void SetString(string key, string value) {
        PlayerPrefs.SetString(key, value);
    }
    public float GetFloat(string key, float defaultValue) {
        return PlayerPrefs.GetFloat(key, defaultValue);
    }
    public int GetInt(string key, int defaultValue) {
        return PlayerPrefs.GetInt(key, defaultValue);
    }
    public void SetFloat(string key, float value) {
        PlayerPrefs.SetFloat(key, value);
    }
    public void SetInt(string key, int value) {
        PlayerPrefs.SetInt(key, value);
    }
    /// <summary>
    /// Booleans are stored as ints, true as 1 and false as 0. On read, any stored value above zero
    /// counts as true, so a stored 2 reads true and a negative value reads false.
    /// </summary>
    public bool GetBool(string key, bool defaultValue) {
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) > 0;
    }
    public void SetBool(string key, bool value) {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

}

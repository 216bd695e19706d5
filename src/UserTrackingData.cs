/*
 * Collects the player's profile and device details into one record, filling it from persisted
 * player data, Unity's SystemInfo and Screen, and advertising identifiers. UpdateData refreshes
 * the fields and then calls OnSetAge, which blanks personal fields for an underage player, so the
 * clearing runs after the fields are set.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class UserTrackingData {
    /// <summary>
    /// JsonIgnore keeps the shared instance out of JsonFx output.
    /// </summary>
    [JsonIgnore]
    public static UserTrackingData _instance = new UserTrackingData();

    public string gameId;
    public string snid;
    public string guid;

    public string gender, first_name, locale, location;
    public DateTime birthday;
    public string email;
    public string avatarUrl;
    /// <summary>
    /// Static values set elsewhere; UpdateData copies them into uaTheme and ua only when not empty,
    /// so an earlier copied value survives an empty static.
    /// </summary>
    public static string UaTheme;
    public static string Ua;
    public string uaTheme, ua;
    public DateTime created;
    public List<string> pushTokens { get; set; }
    public string device, os, osVersion, screenRes;
    public float dpi;
    public string cpu_type, gpu_type, texture_formats;
    public int cpu_cores, ram, gpu_shader_level;
    public string deviceName, idfa, androidId;
    public bool isDev;

    public void UpdateData() {
        gameId = "sga";
        guid = DataPersister.instance._data.guid;
        snid = DataPersister.instance._FacebookUserId;
        first_name = DataPersister.instance._FirstName;

        device = SystemInfo.deviceModel;
        osVersion = SystemInfo.operatingSystem;
        os = HelperMethods.OperatingSystem;
        screenRes = Brain._origScreenWidth + "x" + Brain._origScreenHeight;
        dpi = Screen.dpi;
        // Space-separated names of supported ETC formats: a device supporting ETC2_RGBA8 and
        // ETC_RGB4 gives "ETC2_RGBA8 ETC_RGB4", while one supporting only the ETC2 formats ends
        // with a trailing space.
        texture_formats = (SystemInfo.SupportsTextureFormat(TextureFormat.ETC2_RGBA1) ? TextureFormat.ETC2_RGBA1.ToString() + " " : string.Empty)
            + (SystemInfo.SupportsTextureFormat(TextureFormat.ETC2_RGBA8) ? TextureFormat.ETC2_RGBA8.ToString() + " " : string.Empty)
            + (SystemInfo.SupportsTextureFormat(TextureFormat.ETC_RGB4) ? TextureFormat.ETC_RGB4.ToString() : string.Empty);
        cpu_type = SystemInfo.processorType;
        cpu_cores = SystemInfo.processorCount;
        ram = SystemInfo.systemMemorySize;

        gpu_type = SystemInfo.graphicsDeviceVersion;
        gpu_shader_level = SystemInfo.graphicsShaderLevel;

        if(UaTheme.IsNotEmpty()) {
            uaTheme = UaTheme;
        }

        if(Ua.IsNotEmpty()) {
            ua = Ua;
        }

        created = DataPersister.instance._data.startedDate;

        // An empty push token leaves any earlier pushTokens list in place.
        if(DeviceNotifs._pushToken.IsNotEmpty()) {
            var array = new List<string>();
            array.Add(DeviceNotifs._pushToken);
            pushTokens = array;
        }

        deviceName = Environment.MachineName;
        idfa = AdjustExtension.AdvertisingId;
        androidId = AdjustExtension.AndroidId;
        isDev = DataPersister._isAdmin;
        OnSetAge();
    }

    /// <summary>
    /// Can also be called alone after the age changes; for an underage player it clears name,
    /// gender, locale, location, email and social id and resets birthday to DateTime.MinValue.
    /// </summary>
    public void OnSetAge() {
        if(DataPersister.instance._data.IsUnderAge()) {
            gender = null;
            first_name = null;
            locale = null;
            location = null;
            birthday = DateTime.MinValue;
            email = null;
            snid = null;
        }
    }
}

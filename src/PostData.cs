/*
 * Builds a request payload whose identity fields start from the device id and any persisted guid,
 * keeping several string fields in backing fields as Base64 or encrypted text while the public
 * properties decode on read. GetHashMessage joins the stored forms into a comma-separated string
 * for the base class's SetHash. HashMessageAndGetForm defaults env, hashes, and posts the hash
 * plus every set field as WWWForm fields. CreateUploadBytes instead serializes the object to JSON
 * behind a version byte and twelve hash characters, and ToString lists stored and decoded values
 * side by side.
 */
using System.Text;
using UnityEngine;


public class PostData : ValidatingMessage
{
    /// <summary>
    /// Chains to the parameterless constructor first, so device and identity fields are already set
    /// when the optional random id is drawn.
    /// </summary>
    public PostData(bool generateRandomId) : this()
    {
        if (generateRandomId)
        {
            // rid is inherited; the form and ToString skip it when it is 0, so a draw of 0 reads
            // as no id. Unity's integer Random.Range excludes its upper bound, so int.MaxValue
            // never comes up.
            rid = Random.Range(int.MinValue, int.MaxValue); 
        }
    }

    public PostData()
    {
        deviceId = HelperMethods.DeviceId;
        // The guid is copied only when persisted data exists and holds a non-empty guid; otherwise
        // _guid stays null and is left out of the form.
        if (DataPersister.instance._data != null &&
            !string.IsNullOrEmpty(DataPersister.instance._data.guid))
        {
            guid = DataPersister.instance._data.guid;
        }
        gameVersion = 146.ToString();
        // Time.time counts seconds since the game started, so the flag is 1 only for messages
        // built before the RemoteSaves threshold.
        bool registerDevice = Time.time < RemoteSaves.DEVICEID_GUID_REGISTER_GAME_START_TIME;
        this.registerDevice = registerDevice ? 1 : 0;
        gameId = "sga";
    }
    
    /// <summary>
    /// One builder shared by every instance and cleared at the start of each GetHashMessage call,
    /// so concurrent calls would mix their output.
    /// </summary>
    public static StringBuilder sb = new StringBuilder();

#region Encoded stuff

    //hide Base64 strings from packet_sniffer
    private string _guid = null;
    /// <summary>
    /// The setter stores the Base64 form; the getter decodes it, and a field never set reads back
    /// as null.
    /// </summary>
    public string guid
    {
        get
        {
            if (_guid == null)
                return null;
            return StringExtensions.Base64Decode(_guid);
        }
        set
        {
            _guid = StringExtensions.Base64Encode(value);
        }
    }

    private string _deviceId = null;
    public string deviceId
    {
        get
        {
            if (_deviceId == null)
                return null;
            return StringExtensions.Base64Decode(_deviceId);
        }
        set
        {
            _deviceId = StringExtensions.Base64Encode(value);
        }
    }

    private string _giftGuid = null;
    public string giftGuid
    {
        get
        {
            if (_giftGuid == null)
                return null;
            return StringExtensions.Base64Decode(_giftGuid);
        }
        set
        {
            _giftGuid = StringExtensions.Base64Encode(value);
        }
    }
    public string isError { get; set; }
    public string gameVersion { get; set; }


    //hide log from packet_sniffer
    private string _log = null;
    public string log
    {
        get
        {
            if (_log == null)
                return null;
            return SimpleEncryption.Decrypt(_log, false);
        }
        set
        {
            _log = SimpleEncryption.Encrypt(value);
        }
    }
    public string forcePromo { get; set; }

    //hide json from packet_sniffer
    private string _json = null;
    public string json
    {
        get
        {
            if (_json == null)
                return null;
            return SimpleEncryption.Decrypt(_json, false);
        }
        set
        {
            _json = SimpleEncryption.Encrypt(value);
        }
    }

    private string _snId = null;
    public string snId
    {
        get
        {
            if (_snId == null)
                return null;
            return StringExtensions.Base64Decode(_snId);
        }
        set
        {
            _snId = StringExtensions.Base64Encode(value);
        }
    }


#endregion

#region Non-Encoded

    public int snType { get; set; }
    public string env { get; set; }

	public int registerDevice { get; set; }
	public string gameId { get; set; }

#endregion


    /// <summary>
    /// Hashes the stored encoded or encrypted forms, not the decoded values; a null field adds
    /// nothing, so null and empty give the same empty slot. With only gameVersion 146 and gameId
    /// sga set, the result is ",,,,146,,,,,0,,0,sga". Changing the field order changes every hash.
    /// </summary>
    public override string GetHashMessage()
    {
        sb.Length = 0;
        sb.Append(_guid);
        sb.Append(",");
        sb.Append(_deviceId);
        sb.Append(",");
        sb.Append(_giftGuid);
        sb.Append(",");
        sb.Append(isError);
        sb.Append(",");
        sb.Append(gameVersion);
        sb.Append(",");
        sb.Append(_log);
        sb.Append(",");
        sb.Append(forcePromo);
        sb.Append(",");
        sb.Append(_json);
        sb.Append(",");
        sb.Append(_snId);
        sb.Append(",");
        sb.Append(snType);
        sb.Append(",");
        sb.Append(env);
        sb.Append(",");
        sb.Append(registerDevice);
        sb.Append(",");
        sb.Append(gameId);
        return sb.ToString();
    }


    public WWWForm HashMessageAndGetForm()
    {
        WWWForm form = new WWWForm();
        // env is defaulted before SetHash so the hashed env and the posted env match.
        if (env.IsEmpty())
        {
            env = "prod";
        }
        SetHash();
        form.AddField("hash", hash);
        // Encoded fields are posted under their underscore names with their stored form, the same
        // text the hash covered.
        if (_guid != null)
            form.AddField("_guid", _guid);
        if (_deviceId != null)
            form.AddField("_deviceId", _deviceId);
        if (_giftGuid != null)
            form.AddField("_giftGuid", _giftGuid);
        if (isError != null)
            form.AddField("isError", isError);
        if (gameVersion != null)
            form.AddField("gameVersion", gameVersion);
        if (_log != null)
            form.AddField("_log", _log);
        if (forcePromo != null)
            form.AddField("forcePromo", forcePromo);
        if (_json != null)
            form.AddField("_json", _json);
        // snType goes with snId whenever snId is set; otherwise it is posted only when nonzero.
        if (_snId != null)
        {
            form.AddField("_snId", _snId);
            form.AddField("snType", snType);
        }
        else if (snType != 0 || _snId!=null)
            form.AddField("snType", snType);
        if (env != null)
            form.AddField("env", env);
        if (rid != 0)
            form.AddField("rid", rid);
		// A registerDevice of 0 is not posted, though GetHashMessage always includes it.
		if (registerDevice != 0)
			form.AddField("registerDevice", registerDevice);
		if (gameId.IsNotEmpty())
			form.AddField("gameId", gameId);
        return form;
    }

    /// <summary>
    /// Uses a local builder rather than the static one, so logging never disturbs a hash being
    /// built; gameId is not printed.
    /// </summary>
    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        if (_guid != null)
        {
            sb.AppendFormat("guid64({0}) ", _guid);
            sb.AppendFormat("guid({0}) ", guid);
        }
        if (_deviceId != null)
        {
            sb.AppendFormat("deviceId64({0}) ", _deviceId);
            sb.AppendFormat("deviceId({0}) ", deviceId);
        }
        if (_giftGuid != null)
        {
            sb.AppendFormat("giftGuid64({0}) ", _giftGuid);
            sb.AppendFormat("giftGuid({0}) ", giftGuid);
        }
        if (isError != null)
            sb.AppendFormat("isError({0}) ", isError);
        if (gameVersion != null)
            sb.AppendFormat("gameVersion({0}) ", gameVersion);
        if (_log != null)
        {
            sb.AppendFormat("log64({0}) ", _log);
            sb.AppendFormat("log({0}) ", log);
        }
        if (forcePromo != null)
            sb.AppendFormat("forcePromo({0}) ", forcePromo);
        if (_json != null)
        {
            sb.AppendFormat("json64({0}) ", _json);
            sb.AppendFormat("json({0}) ", json);
        }
        if (_snId != null)
        {
            sb.AppendFormat("snId64({0}) ", _snId);
            sb.AppendFormat("snId({0}) ", snId);
        }
        if (snType != 0 || _snId != null)
            sb.AppendFormat("snType({0}) ", snType);
        if (env != null)
            sb.AppendFormat("env({0}) ", env);
        if (rid != 0)
            sb.AppendFormat("rid({0}) ", rid);
		if (registerDevice != 0)
			sb.AppendFormat("registerDevice({0}) ", registerDevice);
        return sb.ToString();
    }


    /// <summary>
    /// Layout is byte 0 for the version, bytes 1 to 12 for the first 12 hash characters, then the
    /// JSON from byte 13; a 100-byte JSON gives a 113-byte array. The hash must be at least 12
    /// characters long, and those characters must take one byte each in UTF-8, or the write fails
    /// or runs into the JSON region.
    /// </summary>
    public byte[] CreateUploadBytes()
    {
        string json = JsonFx.Json.JsonWriter.Serialize(this);
        string hashMessage = json.GetValidatingMessageHash();
        int bytesCount = Encoding.UTF8.GetByteCount(json);
        byte[] uploadBytes = new byte[bytesCount + 12 + 1];
        //Write version byte
        uploadBytes[0] = (byte)AppVersion._VersionNumber;
        //Write hash
        Encoding.UTF8.GetBytes(hashMessage, 0, 12,
            uploadBytes, 1);
        //Write json
        Encoding.UTF8.GetBytes(json, 0, json.Length,
            uploadBytes, 13);
        return uploadBytes;
    }
}

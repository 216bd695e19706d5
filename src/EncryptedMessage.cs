/*
 * Serializes the object to JSON and encrypts it, and turns encrypted strings back into typed
 * objects. The encrypt methods call SetHash before serializing, so whatever it sets is part of the
 * JSON. DecryptMessage decrypts to text and parses it. DecryptMessageV2 decrypts to bytes, splits
 * off a 12-byte checksum prefix, and checks it against a hash recomputed from the remaining JSON
 * before parsing. Each rejected case logs and returns null instead of throwing.
 */
using JsonFx.Json;

public class EncryptedMessage : ValidatingMessage
{
    public EncryptedMessage()
    {
        
    }

    public string GetEncryptedMessage()
    {
        // Must run before Serialize so the JSON carries the hash for the current field values.
        SetHash();
        var json = JsonWriter.Serialize(this);
        return SimpleEncryption.Encrypt(json);
    }
    
    public byte[] GetEncryptedMessageBytes()
    {
        SetHash();
        var json = JsonWriter.Serialize(this);
        return SimpleEncryption.EncryptBytes(json);
    }

    public static string StaticGetDecryptedMessage(string msg)
    {
        // Always decrypts as non-UTF-8 and returns the raw JSON text without parsing it.
        return SimpleEncryption.Decrypt(msg, false);
    }

    /// <summary>
    /// The utf8 flag is passed straight to SimpleEncryption.Decrypt. An empty or null decrypt
    /// result counts as failure.
    /// </summary>
    public static T DecryptMessage<T>(string msg, bool utf8 = false) where T : class
    {
        var json = SimpleEncryption.Decrypt(msg, utf8);
        if (!string.IsNullOrEmpty(json))
        {
            var obj = HelperMethods.ParseJson<T>(json);
            if (obj == null)
            {
                FC.Debug.Log("ValidatingMessage Decrypt: decrypt success but json parse failed");
                return null;
            }
            return obj;
        }
        FC.Debug.Log("ValidatingMessage Decrypt: decrypt failed. " + msg);
        return null;
    }
    
    public static T DecryptMessageV2<T>(string msg, bool utf8 = false) where T : class
    {
        var json_bytes = SimpleEncryption.DecryptBytes(msg);
        if (json_bytes == null)
        {
            FC.Debug.Log(string.Format("DecryptMessageV2: decryption: {0}, {1}", typeof(T), msg));
            return null;
        }
        
        //get prefixed checksum 12 chars
        string msg_checksum_expected = null;
        try
        {
            // The first 12 bytes are the checksum. A payload shorter than that may throw, and the
            // catch turns that into a null result.
            msg_checksum_expected = json_bytes.GetStringUtf8(0, 12);
        }
        catch (System.Exception ex)
        {
            FC.Debug.Log(string.Format("DecryptMessageV2: failed getting checksum: {0}, {1}, {2}, {3}", ex.GetType(), ex.Message, typeof(T), msg));
            return null;
        }
        
        if (msg_checksum_expected.IsEmpty())
        {
            FC.Debug.Log(string.Format("DecryptMessageV2: failed getting checksum: {0}, {1}", typeof(T), msg));
            return null;
        }
        
        //get the actual json
        string json = null;
        try
        {
            // The JSON body is everything after the prefix. For example, a 112-byte payload gives
            // 100 bytes of JSON.
            json = json_bytes.GetStringUtf8(12, json_bytes.Length - 12);
        }
        catch (System.Exception ex)
        {
            FC.Debug.Log(string.Format("DecryptMessageV2: failed getting json: {0}, {1}, {2}, {3}", ex.GetType(), ex.Message, typeof(T), msg));
            return null;
        }
        
        if (json.IsEmpty())
        {
            FC.Debug.Log(string.Format("DecryptMessageV2: failed getting json: {0}, {1}", typeof(T), msg));
            return null;
        }
        
        // The hash is recomputed over the decoded JSON text and compared as a string. Any
        // difference rejects the message before parsing.
        if (msg_checksum_expected != json.GetValidatingMessageHash())
        {
            FC.Debug.Log(string.Format("DecryptMessageV2: checksum doesnt match! cheater? {0}, {1}", typeof(T), json));
            return null;
        }
        
        var obj = HelperMethods.ParseJson<T>(json);
        if (obj == null)
        {
            FC.Debug.Log(string.Format("DecryptMessageV2: decrypt success but json parse failed: {0}, {1}", typeof(T), json));
            return null;
        }
        
        return obj;
    }

}

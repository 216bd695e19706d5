/*
 * Hashes a message's text plus optional rid and later checks the hash. GetHash builds the text in
 * GetHashMessageInternal, encodes it as UTF-16 and passes the bytes to SimpleHash; SetHash stores
 * the result. The instance ValidateMessage recomputes the hash and compares it with the stored
 * one, then optionally checks rid.
 */
using UnityEngine;
using System.Text;

public class ValidatingMessage
{  
	public const int CONST_CHECKSUM_LENGTH = 12;

    public ValidatingMessage() { }

    public string hash { get; set; }
    public int rid { get; set; }

    /// <summary>
    /// The base returns an empty string, so unless overridden the hash covers only the rid suffix.
    /// </summary>
    public virtual string GetHashMessage()
    {
        return string.Empty;
    }

    private string GetHashMessageInternal()
    {
        string hashMessageInternal = null;
        // A zero rid adds no suffix; e.g. message "a" with rid 7 becomes "a,7".
        if (rid != 0)
        {
            hashMessageInternal = string.Format("{0},{1}", GetHashMessage(), rid);
        }
        else
        {
            hashMessageInternal = GetHashMessage();
        }
        return hashMessageInternal;
    }

    public string GetHash()
    {
        string message = GetHashMessageInternal();        
        byte[] byteMessage = Encoding.Unicode.GetBytes(message);

        return SimpleHash.Hash(byteMessage);
    }

	public void SetHash()
	{
		hash = GetHash();
	}

    public static bool ValidateMessage(string json, string checksum)
    {
		string incomingHash = json.GetValidatingMessageHash();		      		
		
		if (incomingHash != checksum)
		{
            FC.Debug.LogErrorFormat("ValidateMessage failed! static");

            return false;
        }

        return true;
    }

	public virtual bool ValidateMessage(int expectedRandomId = 0)
	{
		string us = GetHash();    
        string hashType = string.Empty;

        if (hash == us)
        {
            // A zero expectedRandomId skips the rid check; otherwise a matching hash with a
            // different rid fails as kind "rid".
            if (expectedRandomId == 0)
                return true;

            if (expectedRandomId == rid)
                return true;

            hashType = "rid";
        }
        else
        {
            hashType = "hash";
        }

        FC.Debug.LogErrorFormat(
            "ValidateMessage failed: type({0}), kind({1}), clientGameVersion({2}), rid(us:{4} vs them:{3}), hash(us:{6} vs them:{5}), internalHash({7})",
            GetType().Name,
            hashType,
            146,
            expectedRandomId,
            rid,
            hash,
            us,
            GetHashMessageInternal()
        );

        return false;
    }
}

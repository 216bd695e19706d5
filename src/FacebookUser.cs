/*
 * Friend entry for a scrollable list that holds an id, first and last name, avatar URL and friend
 * kind, with the id and avatar URL kept in inherited fields. GetName builds the display name from
 * the two name parts. Equals and GetHashCode compare all five stored fields, so two instances with
 * the same data match.
 */
using System;

public class FacebookUser : ScrollableAreaItem
{
    public string _firstName;
    public string _lastName;
    public FriendType _type = FriendType.InvitableFriend;

    public enum FriendType { InvitableFriend, GameFriend, Self }

    public FacebookUser()
    { }

    public FacebookUser(string id, string firstName, string lastName, string avatarUrl)
    {
        _snId = id;
        _firstName = firstName;
        _lastName = lastName;
        _avatarUrl = avatarUrl;
    }

    protected override string GetName()
    {
        // string.Format prints null parts as empty, so first "Ana" and last null give "Ana ", and
        // Trim reduces that to "Ana". If nothing is left after CleanFromNonAscii and Trim, the
        // name is "?".
        string fbName = string.Format("{0} {1}", _firstName, _lastName);
        fbName = fbName.CleanFromNonAscii().Trim();

        if(string.IsNullOrEmpty(fbName))
            fbName = "?";

        return fbName;
    }

    /// <summary>
    /// Copies the five fields from any FacebookUser subtype into a plain FacebookUser, and every
    /// other field stays at its default.
    /// </summary>
    public static FacebookUser FromT<T>(T user) where T : FacebookUser
    {
        return new FacebookUser
        {
            _avatarUrl = user._avatarUrl,
            _firstName = user._firstName,
            _lastName = user._lastName,
            _snId = user._snId,
            _type = user._type
        };
    }

    public override string ToString()
    {
        // Reads the inherited _name field rather than calling GetName.
        return string.Format("<{0}> :: {1}", _snId, _name);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        var id = obj as FacebookUser;
        // The as cast yields null for other types, so they compare unequal, and string == treats
        // two null names as equal.
        return id != null && _snId == id._snId && _firstName == id._firstName && _lastName == id._lastName && _avatarUrl == id._avatarUrl && _type == id._type;
    }

    public override int GetHashCode()
    {
        // Null string fields hash as empty strings, since Equals accepts nulls.
        return (_avatarUrl ?? string.Empty).GetHashCode() ^ (_firstName ?? string.Empty).GetHashCode() ^ (_lastName ?? string.Empty).GetHashCode() ^ (_snId ?? string.Empty).GetHashCode() ^ _type.GetHashCode();
    }
}

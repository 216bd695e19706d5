// Stand-in for the ironSource ads SDK's IronSourceError: why an ad call failed.
public class IronSourceError
{
    readonly int _code;
    readonly string _description;

    public IronSourceError(int errorCode, string errorDescription)
    {
        _code = errorCode;
        _description = errorDescription;
    }

    public int getCode()
    {
        return _code;
    }

    public int getErrorCode()
    {
        return _code;
    }

    public string getDescription()
    {
        return _description;
    }
}

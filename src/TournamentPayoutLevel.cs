/// <summary>
/// Payout for a range of finishing places; p must hold at least two entries or ToString throws.
/// </summary>
public class TournamentPayoutLevel
{
    public ulong[] p;   // [place start, place end]
    public ulong c;     // coin payout 
    public ulong x;     // xp payout 
    public ulong t;     // trophy payout

    public override string ToString()
    {
        return string.Format("[{0}-{1}] coins({2}) xp({3}) trophies({4})", p[0], p[1], c, x, t);
    }
}

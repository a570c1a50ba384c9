/// <summary>
/// Holds a rival-friend's address, integer accept and request times, sparq amount and two badge
/// flags; GetJsonString builds a JSON object from the first four fields only, leaving both flags
/// out.
/// </summary>
public class Frenemy
{
    public string email;
    public int date_accepted;
    public int date_requested;
    public int sparq_amount;
    public bool isNewFriend;
    public bool isPotentialFriend;

    public string GetJsonString()
    {
        return "{" +
        Utils.PropToJsonKeyPair("email", email, true, true) +
        Utils.PropToJsonKeyPair("date_accepted", date_accepted, true, true) +
        Utils.PropToJsonKeyPair("date_requested", date_requested, true, true) +
        Utils.PropToJsonKeyPair("sparq_amount", sparq_amount, true, true) +
        "}";
    }
}

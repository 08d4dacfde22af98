// A player's record in the map database, under the player's UUID.
public class UserData
{
    public string userid;
    public string username;
    public int star;
    public int gem;
    public string photo;
    public string country;
    public string email;

    public UserData(string userid, string username, int star, string photo, string country, string email)
    {
        this.userid = userid;
        this.username = username;
        this.star = star;
        this.photo = photo;
        this.country = country;
        this.email = email;
    }
}

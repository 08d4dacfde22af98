// What the certification server said of itself: 0 ok, 1 closed, 2 patch; and the game server.
public class ServerState
{
    public int server_state = 0;
    public string server_address;
}

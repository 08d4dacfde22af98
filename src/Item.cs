namespace Assets.Scripts
{
    // A special package of the shop, and whether the player has bought it.
    public class Item
    {
        public string pid;
        public bool bPurchased = false;

        public Item(string pid)
        {
            this.pid = pid;
        }
    }
}

/*
 * Holds one player's account identifiers, gem and stamina counts, item counts, play statistics and
 * special packages. Player_IO stores it with JsonUtility and raises version on every save.
 * SIAddItems and SIPurchaseSpcItem add a pid only when it is not listed yet.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts
{
    // The player's saved data: account, goods, special packages and play records.
    public class PlayerData
    {
        /// <summary>
        /// The device identifier until SetID replaces it.
        /// </summary>
        public string ID = SystemInfo.deviceUniqueIdentifier;
        public int UUID = 0;
        public long version = 0;
        public string countryCode = "us";
        public bool shared = false;
        public bool liked = false;
        /// <summary>
        /// The Gem and Stamina keys exist from the start, so GetCash and GetStamina find them for a
        /// new player.
        /// </summary>
        public Dictionary<string, int> userData = new Dictionary<string, int> { { "Gem", 0 }, { "Stamina", 0 } };
        public Dictionary<string, int> playData = new Dictionary<string, int> { { "TotalRetries", 0 }, { "StarsCollected", 0 }, { "TotalPlayed", 0 }, { "TotalStagesCleared", 0 } };
        /// <summary>
        /// One slot, at ITEM_HINT (0); any other kind throws IndexOutOfRangeException in
        /// GetItemCount and AddItem.
        /// </summary>
        public int[] items = new int[1];
        public List<Item> specialItems = new List<Item>();

        public string GetID() { return ID; }
        public void SetID(string id) { ID = id; }
        public int GetUUID() { return UUID; }
        public void SetUUID(int uuid) { UUID = uuid; }
        public long GetDataVersion() { return version; }
        public string GetCountryCode() { return countryCode; }

        public int GetCash() { return userData["Gem"]; }
        /// <summary>
        /// Subtracts without a floor: using 5 gems with 3 held leaves -2.
        /// </summary>
        public void UseCash(int cash) { userData["Gem"] -= cash; }
        public int GetStamina() { return userData["Stamina"]; }
        public int GetItemCount(int kind) { return items[kind]; }
        public void AddItem(int kind, int ea) { items[kind] += ea; }

        public bool CheckShared() { return shared; }
        public void SaveShared(bool value) { shared = value; }
        public bool CheckLiked() { return liked; }
        public void SaveLiked(bool value) { liked = value; }

        // Special packages: every package the shop sells, marked once bought
        public void SIAddItems(Item item)
        {
            if (!specialItems.Exists(i => i.pid == item.pid)) specialItems.Add(item);
        }

        public void SIPurchaseSpcItem(string pid)
        {
            // A pid that is not listed yet is added and marked bought in one step.
            Item item = specialItems.Find(i => i.pid == pid);
            if (item == null)
            {
                item = new Item(pid);
                specialItems.Add(item);
            }
            item.bPurchased = true;
        }

        public bool SIIsPurchased(string pid)
        {
            // A package that is listed but not bought counts as not purchased.
            return specialItems.Exists(i => i.pid == pid && i.bPurchased);
        }
    }
}

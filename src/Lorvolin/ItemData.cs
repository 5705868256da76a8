/*
 * Pairs the player's owned data with the master row for one item id, looking both up once in the
 * constructor.
 */
using UnityEngine;
using CommonLibrary;
using Lorvolin.Master;

namespace Lorvolin
{
    public class ItemData
    {
        ItemOwnData ownData;
        ItemMaster.Param master;

        public ItemData(int itemId)
        {
            this.ownData = GameManager.Instance.GetItemOwnDataById(itemId);
            this.master = MasterDataManager.Instance.GetItemMasterById(itemId);
        }

        public ItemOwnData OwnData { get { return this.ownData; } }
        public ItemMaster.Param Master { get { return this.master; } }
    }
}

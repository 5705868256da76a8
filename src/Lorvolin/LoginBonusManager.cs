/*
 * Picks which login bonus rows to display, cycling through the table by the player's total login
 * count.
 */
using System.Collections.Generic;
using UnityEngine;
using Lorvolin.Master;
using CommonLibrary;

namespace Lorvolin
{
    public class LoginBonusManager
    {
        public static List<LoginBonusMaster.Param> GetUpcomingLoginBonusList()
        {
            var totalLoginCount = GameManager.Instance.PlayerInfo.TotalLoginCount;
            var masterCount = MasterDataManager.Instance.LoginBonusMaster.param.Count;
            // With 7 rows, login 1 starts at index 0 and login 10 at index 2. The count must be at
            // least 1 and the table must not be empty.
            var startIndex = (totalLoginCount - 1) % masterCount;
            var drawCount = Define.LOGINBONUS_DISPLAY_DATECOUNT;

            // Cuts the window at the table's end and does not wrap around, so index 2 of 7 rows
            // yields at most 5.
            if(startIndex + drawCount >= masterCount)
            {
                drawCount = masterCount - startIndex;
            }

            var paramList = new List<LoginBonusMaster.Param>();
            paramList.AddRange(MasterDataManager.Instance.LoginBonusMaster.param.GetRange(startIndex, drawCount));
            return paramList;
        }
    }
}

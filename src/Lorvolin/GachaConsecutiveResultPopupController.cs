/*
 * Shows the results of a consecutive gacha as character icons, one per result, in list order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvolin
{
    public class GachaConsecutiveResultPopupController : PopupControllerBase
    {
        [SerializeField]
        GachaResultCharacterIconController characterIconPrefab;
        [SerializeField]
        RectTransform charaIconHolderTr;

        public void SetUp(List<GachaResult> gachaResultList)
        {
            foreach (var gachaResult in gachaResultList)
            {
                // Each icon is parented to the holder without keeping world position, so the
                // holder's layout places it.
                var clone = Instantiate(characterIconPrefab, charaIconHolderTr, false);
                clone.SetUp(gachaResult);
            }
        }
    }
}

/*
 * Lists the characters that the gacha can currently give, as one character icon per entry from
 * GachaProcessor's valid list, in that list's order.
 */
using Lorvolin.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class GachaGettableCharaListPopupController : PopupControllerBase
    {
        [SerializeField]
        CharacterIconController characterIconPrefab;
        [SerializeField]
        RectTransform charaIconHolderTr;

        public void SetUp()
        {
            var validCharaMasterList = GachaProcessor.GetValidCharaList();

            foreach (var gachaMaster in validCharaMasterList)
            {
                var charaIconController = Instantiate(characterIconPrefab, charaIconHolderTr, false);
                // The gacha row stores the character type as a number, so it is cast to
                // CommonLibrary.CharaType for the icon.
                charaIconController.SetUp(gachaMaster.CharaId, (CommonLibrary.CharaType)gachaMaster.CharaType);
            }
        }
    }
}

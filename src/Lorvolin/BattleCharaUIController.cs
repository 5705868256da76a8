using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Lorvolin
{
    /// <summary>
    /// Placeholder whose SetUp and UpdateInfo have empty bodies, so calls to them change nothing.
    /// </summary>
    public class BattleCharaUIController : MonoBehaviour
    {
        public void SetUp(BattleCharaOwnData charaData)
        {
        }

        public void UpdateInfo(BattleCharaOwnData charaData)
        {
        }
    }
}

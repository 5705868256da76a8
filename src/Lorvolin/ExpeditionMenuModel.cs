using CommonLibrary;
using Lorvolin.Master;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lorvolin
{
    /// <summary>
    /// 探索画面 データ(コンテキスト)
    /// </summary>
    public class ExpeditionMenuModel : SingletonMonoBehaviour<ExpeditionMenuModel>
    {
        /// <summary>
        /// 現在選択されている探索場所 -> ExpeditionPlace.Param -> id
        /// </summary>
        int selectingPlaceId;

        /// <summary>
        /// 探索情報 表示後に呼ばれる
        /// </summary>
        public Action OnExpeditionInfoClosed;

        /// <summary>
        /// 探索残り時間
        /// </summary>
        ReactiveProperty<TimeSpan> expeditionRestTime = new ReactiveProperty<TimeSpan>();

        /// <summary>
        /// 現在選択されている探索場所 -> ExpeditionPlace.Param -> id
        /// </summary>
        public int SelectingPlaceId
        {
            // The backing field holds the id XORed by Define.GetXor, so both the getter and setter
            // pass through it, and the raw field is never the real id.
            get { return Define.GetXor(selectingPlaceId); }
            set { selectingPlaceId = Define.GetXor(value); }
        }

        /// <summary>
        /// 探索残り時間
        /// </summary>
        public ReactiveProperty<TimeSpan> ExpeditionRestTime
        {
            get { return expeditionRestTime; }
            // Replacing the property drops existing subscribers, who keep watching the old
            // instance.
            set { expeditionRestTime = value; }
        }
    }
}

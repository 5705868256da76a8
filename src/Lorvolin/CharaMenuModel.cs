/*
 * Singleton that carries the character picked in the list over to the detail scene, plus a
 * callback slot that CharaListManager fills with its list rebuild.
 */
using System;
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using UnityEngine;

namespace Lorvolin {
    public class CharaMenuModel : SingletonMonoBehaviour<CharaMenuModel> {

        int selectingCharaId;

        CharaType selectingCharaType;

        /// <summary>
        /// キャラ詳細画面を閉じたとき
        /// </summary>
        public Action OnCharaInfoClosed;

        /// <summary>
        /// 選択中のキャラid
        /// </summary>
        public int SelectingCharaId {
            // The id passes through Define.GetXor on both write and read, so the field holds the
            // transformed value rather than the id as given.
            set { selectingCharaId = Define.GetXor(value); }
            get { return Define.GetXor(selectingCharaId); }
        }

        /// <summary>
        /// 選択中のキャラのタイプ
        /// </summary>
        public CharaType SelectingCharaType {
            get { return selectingCharaType; }
        }

        // 選択するキャラを決定する
        public void SetSelectingCharaTypeAndId(CharaType charaType, int charaId) {
            SelectingCharaId = charaId;
            // Type and id are set together by the list's button callbacks right before the detail
            // scene is loaded.
            selectingCharaType = charaType;
        }
    }
}

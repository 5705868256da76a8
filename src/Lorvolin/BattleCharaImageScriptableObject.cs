/*
 * Editor-made asset holding the display art and per-screen layout tuning for one battle character:
 * cutin and icon sprites, background colors, offsets for the list, gacha and detail screens, an
 * effect prefab and the illustration's shadow. Other code reads it only through the read-only
 * properties.
 */
using UnityEngine;

namespace Lorvolin
{
    [CreateAssetMenu]
    public class BattleCharaImageScriptableObject : ScriptableObject
    {
        // UIに表示される画像
        [SerializeField] Sprite cutinSprite;
        public Sprite CutinSprite { get { return cutinSprite; } }

        [SerializeField] Sprite iconSprite;
        public Sprite IconSprite { get { return iconSprite; } }

        // カットインの背景色
        [SerializeField] Color cutinBgColor;
        public Color CutinBgColor { get { return cutinBgColor; } }

        // キャラリストのオフセット＆スケール
        [SerializeField] Vector2 charaListOffsetVec;
        public Vector2 CharaListOffsetVec { get { return charaListOffsetVec; } }

        /// <summary>
        /// Defaults to (1,1) rather than Vector2's zero, so a new asset draws the list image at its
        /// natural size instead of shrinking it to nothing.
        /// </summary>
        [SerializeField] Vector2 charaListScale = new Vector2(1f, 1f);
        public Vector2 CharaListScale { get { return charaListScale; } }

        // ガチャ演出のオフセット（キャラの足の位置。左下が0,0。そうじゃないとガチャ演出のオフセットは200,400とかすっげぇ大きな数になるから）
        [SerializeField] Vector2 gachaEffectOffsetVec;
        public Vector2 GachaEffectOffsetVec { get { return gachaEffectOffsetVec; } }
        
        // キャラ詳細画面のオフセット
        [SerializeField] Vector2 charaInfoOffsetVec;
        public Vector2 CharaInfoOffsetVec { get { return charaInfoOffsetVec; } }

        // キャラ詳細画面の色
        [SerializeField] Color charaIllustBgColor;
        public Color CharaIllustBgColor { get { return charaIllustBgColor; } }

        /// <summary>
        /// Prefab reference only; nothing here instantiates it, so whoever shows the detail screen
        /// owns any copy made from it.
        /// </summary>
        [SerializeField] Transform charaBgEffectPrefab;
        public Transform CharaBgEffectPrefab { get { return charaBgEffectPrefab; } }

        // キャラシャドウのオフセットと色
        [SerializeField] Vector2 charaIllustShadowOffsetVec = new Vector2(-28, -23);
        public Vector2 CharaIllustShadowOffsetVec { get { return charaIllustShadowOffsetVec; } }

        [SerializeField] Color charaIllustShadowColor = new Color(0f, 0f, 0f, 0.25f);
        public Color CharaIllustShadowColor { get { return charaIllustShadowColor; } }

		public void CopyInfo(BattleCharaInfoScriptableObject battleCharaInfo)
        {
        }
    }
}

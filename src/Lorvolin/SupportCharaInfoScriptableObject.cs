/*
 * Holds one support character's display assets as a Unity asset made from the editor's create
 * menu: the full and icon sprites, per-screen position offsets, background colors, and the shadow
 * drawn behind the illustration. Every value is set in the inspector and exposed through read-only
 * properties.
 */
using UnityEngine;

/// <summary>
/// サポートキャラ情報のスクリプタブルオブジェクトクラス
/// </summary>
namespace Lorvolin
{
    [CreateAssetMenu(fileName = "SupportCharaInfoScriptableObject", menuName = "ScriptableObject/SupportCharaInfoScriptableObject", order = 10000)]
    public class SupportCharaInfoScriptableObject : ScriptableObject
    {
        [SerializeField] private Sprite charaSprite;
        [SerializeField] private Sprite iconSprite;
        [SerializeField] private Vector2 charaListOffsetVec;
        [SerializeField] private Vector2 selectSupportCharaListOffsetVec;
        [SerializeField] private Vector2 charaInfoOffsetVec;
        [SerializeField] private Vector2 gachaEffectOffsetVec;
        [SerializeField] private Color bgColor;
        [SerializeField] private Color charaIllustBgColor;
        /// <summary>
        /// These initializers give defaults only to newly created assets; assets already saved keep
        /// their serialized values.
        /// </summary>
        [SerializeField] private Vector2 charaIllustShadowOffsetVec = new Vector2(-28, -23);
        /// <summary>
        /// The default shadow is black at 25% opacity, shifted by the offset above.
        /// </summary>
        [SerializeField] private Color charaIllustShadowColor = new Color(0f, 0f, 0f, 0.25f);

        public Sprite CharaSprite { get { return charaSprite; } }
        public Sprite IconSprite { get { return iconSprite; } }
        public Vector2 CharaListOffsetVec { get { return charaListOffsetVec; } }
        public Vector2 SelectSupportCharaListOffsetVec { get { return selectSupportCharaListOffsetVec; } }
        public Vector2 CharaInfoOffsetVec { get { return charaInfoOffsetVec; } }
        public Vector2 GachaEffectOffsetVec { get { return gachaEffectOffsetVec; } }
        public Color BgColor { get { return bgColor; } }
        public Color CharaIllustBgColor { get { return charaIllustBgColor; } }
        public Vector2 CharaIllustShadowOffsetVec { get { return charaIllustShadowOffsetVec; } }
        public Color CharaIllustShadowColor { get { return charaIllustShadowColor; } }
    }
}

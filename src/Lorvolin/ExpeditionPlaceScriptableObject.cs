/*
 * Editor-created asset that holds just the background sprite for an expedition place.
 */
using UnityEngine;

namespace Lorvolin {
    [CreateAssetMenu]
    public class ExpeditionPlaceScriptableObject : ScriptableObject {
        [SerializeField] Sprite bgSprite;
        public Sprite BgSprite { get { return bgSprite; } }
    }
}

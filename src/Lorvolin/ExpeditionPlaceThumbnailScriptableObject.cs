/*
 * Editor-created asset that holds just the thumbnail sprite for an expedition place.
 */
using UnityEngine;

namespace Lorvolin
{
    [CreateAssetMenu]
    public class ExpeditionPlaceThumbnailScriptableObject : ScriptableObject
    {
        [SerializeField] Sprite thumbnailSprite;
        public Sprite ThumbnailSprite { get { return thumbnailSprite; } }
    }
}

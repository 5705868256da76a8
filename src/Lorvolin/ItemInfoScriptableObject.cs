/*
 * Asset that holds one icon sprite and can be created from the Create menu.
 */
using UnityEngine;

namespace Lorvolin
{
    [CreateAssetMenu]
    public class ItemInfoScriptableObject : ScriptableObject
    {
        [SerializeField]
        Sprite iconSprite;

        public Sprite IconSprite { get { return this.iconSprite; } }
    }
}

/*
 * Holds one suppression enemy's thumbnail sprite as an editor-created Unity asset, exposed
 * read-only.
 */
using UnityEngine;

/// <summary>
/// 討伐戦敵情報のスクリプタブルオブジェクトクラス
/// </summary>
namespace Lorvolin
{
    [CreateAssetMenu(fileName = "SuppressionEnemyScriptableObject", menuName = "ScriptableObject/SuppressionEnemyScriptableObject", order = 10005)]
    public class SuppressionEnemyScriptableObject : ScriptableObject
    {
        [SerializeField] private Sprite thumbnailSprite;

        public Sprite ThumbnailSprite { get { return thumbnailSprite; } }
    }
}

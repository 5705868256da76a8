/*
 * Lazy, scene-persistent singleton that supplies shared icon sprites such as the BGM mark.
 */
using UnityEngine;

namespace Lorvolin
{
    public class CommonIconManager : MonoBehaviour
    {
        private static CommonIconManager instance;

        public static CommonIconManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // The first access instantiates the "CommonIconManager" prefab from Resources.
                    // DontDestroyOnLoad keeps that single copy alive across scene changes.
                    instance = Instantiate(Resources.Load<CommonIconManager>("CommonIconManager"));
                    DontDestroyOnLoad(instance);
                }

                return instance;
            }
        }

        [SerializeField] Sprite bgmMarkIcon;
        public Sprite BgmMarkIcon { get { return bgmMarkIcon; } }
    }
}

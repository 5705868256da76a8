/*
 * Caches the Button component on the same GameObject during Awake; Initialize has an empty body.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;

namespace Sample
{
    public class CharaChangeButtonController : MonoBehaviour
    {
        private Button button;

        // Use this for initialization
        void Awake()
        {
            button = GetComponent<Button>();
        }

        public void Initialize()
        {

        }


    }
}

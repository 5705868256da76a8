/*
 * Shows and hides a loading overlay through an Animator, using a singleton that is created on
 * first use from a Resources prefab and kept across scene loads. Show activates the animator's
 * object, plays "Show", and calls onCompleted when EndAsObservable emits. Hide plays "Hide" and
 * deactivates the object when that observable emits.
 */
using UnityEngine;
using UniRx;
using UniRx.Triggers;

namespace CommonLibrary
{
    public class LoadingUIManager : MonoBehaviour
    {
        private static LoadingUIManager instance;
        public static LoadingUIManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Instantiate(Resources.Load<LoadingUIManager>("LoadingUIManager"));
                    DontDestroyOnLoad(instance);
                }

                return instance;
            }
        }

        [SerializeField] private Animator animator = default;
        [SerializeField] private RectTransform loadingTextHolderTr = default;
        [SerializeField] private RectTransform loadingTextPrefab = default;

        private void Start()
        {
            // Adds one copy of the loading text under its holder when this object starts.
            Instantiate(loadingTextPrefab, loadingTextHolderTr, false);
        }

        public static void Show(System.Action onCompleted)
        {
            Instance.animator.gameObject.SetActive(true);
            Instance.animator.Play("Show");
            Instance.animator.EndAsObservable()
                .Subscribe(_ => onCompleted());
        }

        public static void Hide()
        {
            Instance.animator.Play("Hide");
            Instance.animator.EndAsObservable()
                .Subscribe(_ => Instance.animator.gameObject.SetActive(false));
        }
    }
}

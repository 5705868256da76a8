/*
 * Runs the tutorial as a script of master-data rows, each holding a command and parameters, and
 * steps through them with currentIndex. PlayCurrentScript runs the current row: message types its
 * text one character at a time; waitForClick lifts a named scene object over the overlay until it
 * is clicked; event waits for a matching ApplyEvent; hide and tapAreaColor move on at once, as
 * moveScene does when its second parameter is "Next". Taps on the overlay skip the typing or
 * advance, and are ignored while a user operation is pending. CreateInstance must run before
 * Instance is used. Running past the last row, or ForceFinish, marks the tutorial ended, saves,
 * clears the instance and destroys the object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CommonLibrary;
using Lorvolin.Master;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// チュートリアルマネージャクラス
/// </summary>
namespace Lorvolin
{
    public class TutorialManager : MonoBehaviour
    {
        /* シングルトン */
        private static TutorialManager instance;

        /* マスターパラメータとその他 */
        [SerializeField] private TutorialMaster tutorialMaster;
        [SerializeField] private Image tapAreaImage;
        [SerializeField] private HyphenationJpn messageText;
        [SerializeField] private Animator animator;
        [SerializeField] private RectTransform arrowGroupTr;
        [SerializeField] private Animator arrowAnimator;

        /* 処理用 */
        private List<TutorialMaster.Param> scriptList = new List<TutorialMaster.Param>();
        /// <summary>
        /// Index into scriptList; reaching Count ends the tutorial.
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// True while a message is typing, so a tap requests a skip instead of advancing.
        /// </summary>
        private bool isAnimationPlaying;
        /// <summary>
        /// Set by a tap and consumed by the next typing tick.
        /// </summary>
        private bool isMessageSkipped;
        /// <summary>
        /// Starts true; Hide clears it unless it is told not to start the battle.
        /// </summary>
        private bool isShowing = true;
        /// <summary>
        /// Blocks overlay taps while a waitForClick or event row is pending.
        /// </summary>
        private bool isWaitingForUserOperation;
        /// <summary>
        /// Empty unless an event row is pending; ApplyEvent compares incoming names with it.
        /// </summary>
        private string waitingEventName = string.Empty;

        /* プロパティ */
        public static TutorialManager Instance { get { return instance; } }
        public static bool IsValid { get { return instance != null; } }
        /// <summary>
        /// Reports false when no instance exists.
        /// </summary>
        public static bool IsShowing { get { return IsValid && instance.isShowing; } }

        /// <summary>
        /// インスタンスを作成する
        /// </summary>
        public static void CreateInstance()
        {
            var prefab = Resources.Load<TutorialManager>("TutorialManager");
            instance = Instantiate(prefab);
            // Initialize already shows the overlay and plays the first row before the object is
            // marked to survive scene loads.
            instance.Initialize();
            DontDestroyOnLoad(instance);
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Initialize()
        {
            currentIndex = 0;
            scriptList = tutorialMaster.param;
            animator.Play("Show");
            PlayCurrentScript();

            // The tap handler is attached after the first row has started.
            tapAreaImage.OnPointerClickAsObservable()
                .Where(x => !isWaitingForUserOperation)
                .Subscribe(x =>
                {
                    if (isAnimationPlaying)
                    {
                        // テキスト表示中にクリックされた場合は、表示を止めて全テキスト表示にする

                        isMessageSkipped = true;
                    }
                    else
                    {
                        // 次のスクリプトへ

                        currentIndex++;
                        PlayCurrentScript();
                    }
                });
        }

        public void RefreshGameObject()
        {
            gameObject.SetActive(false);
            gameObject.SetActive(true);
        }

        public void PlayNextScript()
        {
            currentIndex++;
            PlayCurrentScript();
        }

        public void ApplyEvent(string eventName)
        {
            // Names that do not match are ignored; a match clears the wait, shows the overlay and
            // advances one row.
            if (eventName.Equals(waitingEventName))
            {
                waitingEventName = string.Empty;
                isWaitingForUserOperation = false;
                Show();
                PlayNextScript();
            }
        }

        public void Show()
        {
            animator.Play("Show");
            isShowing = true;
        }

        public void Hide(bool dontStartBattle)
        {
            animator.Play("Hide");
            // With dontStartBattle true the overlay hides but IsShowing still reports true.
            if (!dontStartBattle) { isShowing = false; }
        }

        /// <summary>
        /// Ends the tutorial like running past the last row, and also re-enables the battle skill
        /// and footer buttons.
        /// </summary>
        public void ForceFinish()
        {
            GameManager.Instance.PlayerInfo.IsTutorialEnd = true;
            GameManager.Instance.SaveData();
            SingletonMonoBehaviour<BattleUIManager>.Instance.EnableSkillButtons(true, true);
            SingletonMonoBehaviour<BattleUIManager>.Instance.EnableFooterButtons(true, true, true, true, true);
            // Cleared before Destroy so IsValid turns false at once.
            instance = null;
            Destroy(gameObject);
        }

        private void PlayCurrentScript()
        {
            // With 10 rows, index 10 is the first value that ends the tutorial.
            if (currentIndex >= scriptList.Count)
            {
                // チュートリアル終了後
                GameManager.Instance.PlayerInfo.IsTutorialEnd = true;
                GameManager.Instance.SaveData();
                instance = null;
                Destroy(gameObject);
            }
            else
            {
                var currentScript = scriptList[currentIndex];
                var command = currentScript.Command;

                if (command.Equals("message"))
                {
                    /*--------------------------*/
                    /* テキスト表示コマンド     */
                    /*--------------------------*/

                    // メッセージをクリア
                    messageText.SetText(string.Empty);

                    string message = currentScript.Parameter1;
                    StringBuilder showingMessage = new StringBuilder();

                    int currentCharaIndex = 0;
                    int messageLength = message.Length;
                    isAnimationPlaying = true;
                    // An empty message counts as already typed, so the next tap advances.
                    if (messageLength == 0) { isAnimationPlaying = false; }

                    // At most one character is appended every 0.02 seconds, so a 50-character
                    // message takes about one second; once the index reaches the length, the Where
                    // filter stops any further change.
                    this.UpdateAsObservable()
                        .ThrottleFirst(TimeSpan.FromSeconds(0.02f))
                        .Where(x => currentCharaIndex < messageLength)
                        .Subscribe(x =>
                        {
                            if (isMessageSkipped)
                            {
                                // A skip shows the whole message and sets the index to the length,
                                // which stops the typing ticks.
                                messageText.SetText(message);
                                isAnimationPlaying = false;
                                isMessageSkipped = false;
                                currentCharaIndex = messageLength;
                            }
                            else
                            {
                                showingMessage.Append(message[currentCharaIndex]);
                                messageText.SetText(showingMessage.ToString());
                                currentCharaIndex++;
                                if (currentCharaIndex >= messageLength) { isAnimationPlaying = false; }
                            }
                        });
                }
                else if (command.Equals("moveScene"))
                {
                    /*--------------------------*/
                    /* シーン変更コマンド       */
                    /*--------------------------*/
                    var sceneName = currentScript.Parameter1;
                    TransitionManager.FadeOut(sceneName);
                    // Only "Next" advances at once; otherwise the row stays current until a tap or
                    // a PlayNextScript call moves on.
                    if (currentScript.Parameter2.Equals("Next")) { PlayNextScript(); }
                }
                else if (command.Equals("waitForClick"))
                {
                    /*---------------------------------*/
                    /* ユーザー操作を待機するコマンド  */
                    /*---------------------------------*/

                    isWaitingForUserOperation = true;

                    var name = currentScript.Parameter1;
                    // The target is found by name and must carry a Button for the click to be
                    // observed.
                    var obj = GameObject.Find(name);
                    var canvas = obj.GetComponent<Canvas>();
                    // Remembers whether the Canvas was added here, so cleanup removes only what
                    // this command added.
                    var isCanvasAdded = canvas == null;
                    if (isCanvasAdded) { canvas = obj.AddComponent<Canvas>(); }
                    canvas.overrideSorting = true;
                    // Puts the target on the Tutorial sorting layer at order 100, overriding the
                    // parent canvas's sorting.
                    canvas.sortingLayerName = "Tutorial";
                    canvas.sortingOrder = 100;

                    // A nested Canvas needs its own GraphicRaycaster to receive clicks, so one is
                    // added when missing.
                    var raycaster = obj.GetComponent<GraphicRaycaster>();
                    var isRaycasterAdded = raycaster == null;
                    if (isRaycasterAdded) { raycaster = obj.AddComponent<GraphicRaycaster>(); }
                    raycaster.ignoreReversedGraphics = true;
                    // Applies the new sorting before the user's next click.
                    Canvas.ForceUpdateCanvases();

                    var button = obj.GetComponent<Button>();
                    // Take(1) ends after one click, and TakeUntilDestroy ends the stream if the
                    // manager is destroyed first; either way the completion handler runs.
                    button.OnClickAsObservable().Take(1).TakeUntilDestroy(this).Subscribe(x =>
                    {
                        isWaitingForUserOperation = false;
                        if (currentScript.Parameter2.Equals("Next")) { PlayNextScript(); }
                    }, () =>
                    {
                        // After the click, or when the manager is destroyed first, the added
                        // raycaster and canvas are removed so the target draws normally again.
                        if (isRaycasterAdded) { Destroy(raycaster); }
                        // Sorting override is turned off even on a canvas that already existed.
                        canvas.overrideSorting = false;
                        if (isCanvasAdded) { Destroy(canvas); }
                    });
                }
                else if (command.Equals("event"))
                {
                    /*--------------------------*/
                    /* イベント待機コマンド     */
                    /*--------------------------*/

                    isWaitingForUserOperation = true;
                    // Waits until ApplyEvent is called with this name.
                    waitingEventName = currentScript.Parameter1;
                }
                else if (command.Equals("hide"))
                {
                    var mode = currentScript.Parameter1;
                    // A Parameter1 of "DontStartBattle" keeps IsShowing true; any other value
                    // clears it.
                    Hide(mode.Equals("DontStartBattle"));
                    PlayNextScript();
                }
                else if (command.Equals("tapAreaColor"))
                {
                    var color = tapAreaImage.color;
                    // "Clear" sets alpha to 0 and "Gray" to 0.31; any other value keeps the
                    // current color.
                    if (currentScript.Parameter1.Equals("Clear")) { color.a = 0f; }
                    if (currentScript.Parameter1.Equals("Gray")) { color.a = 0.31f; }
                    tapAreaImage.color = color;
                    PlayNextScript();
                }
            }
        }
    }
}

/*
 * Base for menu screens. On Awake it either gives its own canvas the camera of a loaded BattleUI
 * scene, or, when that scene is not loaded, makes sure an EventSystem exists.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Unity.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

namespace Lorvolin
{
    public class MenuManagerBase : MonoBehaviour
    {
        protected void Awake()
        {
            var battleScene = SceneManager.GetSceneByName("BattleUI");

            if (battleScene.IsValid())
            {
                ReplaceCanvasCamera(battleScene);
            }
            else
            {
                if (EventSystem.current == null)
                {
                    // Adding StandaloneInputModule also adds the EventSystem it requires, which is
                    // why GetComponent finds one two lines below.
                    var obj = new GameObject("EventSystem");
                    obj.AddComponent<StandaloneInputModule>();
                    EventSystem.current = obj.GetComponent<EventSystem>();
                }
            }
        }

        void ReplaceCanvasCamera(Scene baseScene)
        {
            // Both searches throw if no direct child has a Canvas. In the battle scene, only the
            // children of root objects are searched, not the roots themselves.
            var baseCanvas = baseScene.GetRootGameObjects().Children().First(x => x.GetComponent<Canvas>() != null).GetComponent<Canvas>();
            var myCanvas = this.gameObject.Children().First(x => x.GetComponent<Canvas>() != null).GetComponent<Canvas>();

            if(myCanvas.worldCamera != null)
            {
                Destroy(myCanvas.worldCamera.gameObject);
                myCanvas.worldCamera = null;
            }

            myCanvas.worldCamera = baseCanvas.worldCamera;
        }
    }
}

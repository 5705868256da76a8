/*
 * Shows an achievement toast: the master Name is used as a format string with ConditionValue
 * filling its placeholder, and the Animator's "Show" state controls how long it lives.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx.Triggers;

namespace Lorvolin {
    public class AchievedToastController : MonoBehaviour {

        [SerializeField] Text achievementText = null;

        public void SetUp(AchievementData achievementData) {

            achievementText.text = string.Format(achievementData.Master.Name, achievementData.Master.ConditionValue);

            // 再生終わったら削除
            Animator anim = GetComponent<Animator>();
            anim.DestroyWhenFinished("Show");
        }
    }
}

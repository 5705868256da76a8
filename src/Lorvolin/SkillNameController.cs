/*
 * Writes the given skill name into the label it holds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Lorvolin
{
    public class SkillNameController : MonoBehaviour
    {
        [SerializeField]
        private Text skillNameText;

        public void Setup(string skillName)
        {
            skillNameText.text = skillName;
        }
    }
}

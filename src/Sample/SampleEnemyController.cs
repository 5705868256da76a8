/*
 * Holds the enemy's Animation component, fetched once on Start.
 */
using UnityEngine;

namespace Sample
{
    public class SampleEnemyController : MonoBehaviour
    {
        private Animation animation;
        
        private void Start()
        {
            animation = this.GetComponent<Animation>();
        }
    }
}

using UnityEngine;

namespace Items
{
    /// <summary>
    /// After its delay, leaves a splash where the thrown item is and destroys the item.
    /// </summary>
    public class SplashImpact : MonoBehaviour
    {
        [SerializeField]
        [Tooltip("Seconds from the throw to the splash.")]
        private float _delay = 1;

        [SerializeField] private GameObject SplashPrefab;

        public void StartTimer()
        {
            StartCoroutine(splash());
        }

        private System.Collections.IEnumerator splash()
        {
            yield return new WaitForSeconds(_delay);
            Instantiate(SplashPrefab, transform.position, Quaternion.identity);
            Destroy(gameObject);
        }
    }
}

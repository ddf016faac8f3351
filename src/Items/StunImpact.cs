/*
 * Stuns a player hit by this item at or above its critical velocity. The item stops simulating and
 * hides, the player's stun count rises, floating text spawns, and a coroutine lowers the count
 * after the duration.
 */
using UnityEngine;

namespace Items
{
    public class StunImpact : MonoBehaviour
    {
        [SerializeField]
        [Range(10f, 0.01f)]
        [Tooltip("Duration of effect in seconds.")]
        private float _duration = 2;
        private Item _item;
        private Rigidbody2D _rb;
        private Player _victim;
        [SerializeField] private GameObject FloatingTextPrefab;

        private MeshRenderer _meshRenderer;
        private SpriteRenderer _spriteRenderer;

        void Start()
        {
           _meshRenderer = GetComponentInChildren<MeshRenderer>();
           _spriteRenderer = GetComponent<SpriteRenderer>();
            _item = GetComponent<Item>();
            _rb = _item.rb;
        }

        /// <summary>
        /// Decrements rather than clears, so overlapping stuns from several items each undo only
        /// their own increment.
        /// </summary>
        private static System.Collections.IEnumerator reverseEffect(Player aVictim, float aDuration)
        {
            yield return new WaitForSeconds(aDuration);
            aVictim.stuns--;
        }
        
        private void OnCollisionEnter2D(Collision2D col)
        {
            if (_rb.velocity.magnitude < _item.criticalVelocity || !col.gameObject.CompareTag("Player")) return;
            _rb.bodyType = RigidbodyType2D.Static;
            _rb.simulated = false;
            if(_meshRenderer != null) _meshRenderer.enabled = false;
            if(_spriteRenderer != null) _spriteRenderer.enabled = false;
            _victim = col.gameObject.GetComponent<Player>();
            _victim.stuns++;
            Instantiate(FloatingTextPrefab, _victim.transform.position, Quaternion.identity);
            StartCoroutine(reverseEffect(_victim, _duration));
            _victim.stunBar.Stun(_duration);
            // Destruction waits one second past the duration so the coroutine on this object
            // finishes first, because coroutines stop with their object.
            Destroy(gameObject, _duration+1);
        }
    }
}

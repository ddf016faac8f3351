using UnityEngine;

namespace Items
{
    /// <summary>
    /// An item that a shelf hands out, a cart carries and a player uses or checks out.
    /// </summary>
    public class Item : MonoBehaviour
    {
        public ItemInfo info;

        [Tooltip("The speed at or above which a hit has an effect.")]
        public float criticalVelocity;

        public Rigidbody2D rb;

        private void Awake()
        {
            rb = GetComponent<Rigidbody2D>();
        }

        /// <summary>
        /// Runs every effect on this item, such as Throwable.
        /// </summary>
        public void Use(Player p)
        {
            foreach (var effect in GetComponents<IItemEffect>())
            {
                effect.Use(p, this);
            }
        }

        public void OnPickup()
        {
            rb.velocity = Vector2.zero;
            rb.angularVelocity = 0;
        }
    }
}

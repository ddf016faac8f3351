/*
 * Throws the item: it reactivates the object, places it two local units along the player's up axis
 * at the player's z, then launches it along that axis at throwforce.
 */
using UnityEngine;

namespace Items {
    public class Throwable : MonoBehaviour, IItemEffect
    {
        public void Use(Player p, Item item)
        {
            gameObject.SetActive(true);
            var relativePoint = new Vector2(0, 2);
            float height = p.rb2d.transform.position.z;
            var newPos = p.rb2d.GetRelativePoint(relativePoint);
            transform.position = new Vector3(newPos.x, newPos.y, height);
            item.rb.velocity = p.transform.up * p.throwforce;
            item.GetComponent<SplashImpact>()?.StartTimer();
        }
    }
}

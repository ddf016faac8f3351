using UnityEngine;
using UnityEngine.UI;


namespace UI
{
    /// <summary>
    /// The controller for the display of an
    /// item in each of the ui inventory spaces.
    /// </summary>
    public class InventorySpace : MonoBehaviour
    {
        [SerializeField] private Image itemRenderer;

        //Called by Unity on creation.
        private void Start()
        {
            // Starts hidden so an empty slot shows nothing until DisplaySprite is called.
            itemRenderer.enabled = false;
        }

        /// <summary>
        /// Enables the visiblity of the image
        /// renderer and displays the item sprite.
        /// </summary>
        /// <param name="sprite">The sprite to be displayed.</param>
        public void DisplaySprite(Sprite sprite)
        {
            // Enabling is needed because Start and StopDisplaying leave the image off.
            itemRenderer.enabled = true;
            itemRenderer.sprite = sprite;
        }

        /// <summary>
        /// Turns off the item's sprite image visiblity.
        /// </summary>
        public void StopDisplaying()
        {
            // The old sprite stays assigned; only visibility is turned off.
            itemRenderer.enabled = false;
        }
    }
}

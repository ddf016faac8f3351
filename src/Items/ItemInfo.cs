using UnityEngine;

namespace Items
{
    /// <summary>
    /// What every copy of one item shares: how it looks and what it sells for.
    /// </summary>
    [CreateAssetMenu(fileName = "ItemInfo", menuName = "Item info object")]
    public class ItemInfo : ScriptableObject
    {
        public Sprite UiDisplaySprite;
        public Mesh sharedMesh;
        public Material sharedMaterial;
        public int price;
    }
}

/*
 * Contract for an effect that a Player applies when using an Item.
 */
namespace Items {
    
    public interface IItemEffect
    {
        void Use(Player p, Item item);
    }
}

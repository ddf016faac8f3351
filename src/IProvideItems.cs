/*
 * Contract for sources from which a caller takes one Item.
 */
using Items;

public interface IProvideItems
{
    Item TakeItem();
}

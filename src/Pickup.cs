/*
 * Lets a holder take items from item providers whose colliders overlap a box collider. Both grab
 * methods enable the box, ask Physics2D for overlapping colliders, and look up IProvideItems on
 * each collider or its parents. Taken items go to the callback along with their provider cast to
 * Shelf. StartGrab takes from every provider found, GrabSingle from the first only, and EndGrab
 * clears the callback and disables the box.
 */
using System;
using System.Linq;
using Items;
using UnityEngine;

public class Pickup : MonoBehaviour
{
    [SerializeField]
    private BoxCollider2D pickupArea;
    private Action<Item, Shelf> _itemCallback = null;

    /// <summary>
    /// Reports whether the area is enabled; GrabSingle leaves it enabled, since only EndGrab turns
    /// it off.
    /// </summary>
    public bool grabbing => pickupArea.enabled;
    
    public void StartGrab(Action<Item, IProvideItems> itemCallback)
    {
        _itemCallback = itemCallback;
        pickupArea.enabled = true;

        var bounds = pickupArea.bounds;
        // OverlapBoxAll takes full size, so the box tested is the collider's area. Z is set large
        // and has no effect in 2D.
        var effectiveBounds = new Vector3(bounds.size.x, bounds.size.y, 100);
        var objs = Physics2D
            .OverlapBoxAll(bounds.center, effectiveBounds, 0);
        foreach (var obj in objs.Select(x => x.gameObject.GetComponentInParent<IProvideItems>()).Where(x => x is not null))
        {
            var item = obj.TakeItem();
            // Providers that return null are skipped, so the callback only sees real items.
            if (item == null) continue;
            _itemCallback.Invoke(item, (Shelf) obj);
        }
    }

    public void EndGrab()
    {
        _itemCallback = null;
        pickupArea.enabled = false;
    }
    
    public void GrabSingle(Action<Item, Shelf> itemCallback)
    {
        _itemCallback = itemCallback;
        pickupArea.enabled = true;

        var bounds = pickupArea.bounds;
        var effectiveBounds = new Vector3(bounds.size.x, bounds.size.y, 100);
        var objs = Physics2D
            .OverlapBoxAll(bounds.center, effectiveBounds, 0);
        foreach (var obj in objs)
        {
            var comp = obj.gameObject.GetComponentInParent<IProvideItems>();
            if (comp == null)
                continue;
            // Unlike StartGrab, this passes on the taken item even when it is null, and the loop
            // stops after the first provider.
            _itemCallback.Invoke(comp.TakeItem(), (Shelf) comp);
            break;
        }
    }
}

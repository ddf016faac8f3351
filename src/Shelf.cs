/*
 * Keeps a shelf's stock as a set of child slots, where each active slot stands for one item of the
 * shelf's current type. Every slot shown or hidden is reported to GameManagement as an item added
 * or removed. Players take items one slot at a time, and restock events turn the empty slots back
 * on. switchItem changes the stocked type and refills every slot.
 */
using Items;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Events;

public class Shelf : MonoBehaviour, IReceiveEvents, IProvideItems
{
    [SerializeField, Tooltip("This is the item that will be constructed on the shelf if nothing is provided or if the shelf is asked to restock.")] Item itemPrefab;
    /// <summary>
    /// Filled in Start from the child StockLocation components; it is empty until Start has run.
    /// </summary>
    [HideInInspector] List<StockLocation> stockLocations;
    [SerializeField] SpriteRenderer signSprite;

    // Start is called before the first frame update
    void Start()
    {
        if (itemPrefab == null)
        {
            Debug.Log("No item prefab on this shelf.", this);
        }

        if(signSprite == null)
        {
            Debug.Log("No sign sprite renderer.");
        }

        stockLocations = GetComponentsInChildren<StockLocation>().ToList();
        if (!stockLocations.Any())
        {
            Debug.Log("This shelf is parent to no stock locations.", this);
        }
        foreach(var stockLocation in stockLocations)
        {
            // All slots start hidden, so the first switchItem reports one added item per slot and
            // no removals.
            stockLocation.gameObject.SetActive(false);
        }
        if (itemPrefab != null) switchItem(itemPrefab);


        GameManagement.Instance.RegisterShelf(this);

        EventManager.Instance.SubscribeForTypes(this, Events.EventType.Restock | Events.EventType.Discount);
    }

    public void switchItem(Item aNewItem)
    {
        // The old item's info is read before itemPrefab is overwritten so that occupied slots can
        // report it as removed.
        ItemInfo previousItem = itemPrefab == null ? null : itemPrefab.info;

        itemPrefab = aNewItem;
        if (signSprite != null) signSprite.sprite = itemPrefab.info.UiDisplaySprite;
        
        foreach (var stockLocation in stockLocations)
        {
            if (stockLocation.gameObject.activeInHierarchy)
            {
                GameManagement.Instance.ItemRemoved(previousItem);
            }
            else
            {
                stockLocation.gameObject.SetActive(true);
            }

            stockLocation.setModel(itemPrefab);
            GameManagement.Instance.ItemAdded(itemPrefab.info);
        }
    }

    /// <summary>
    /// Only the Restock flag triggers an action; any other flag just returns a completed task.
    /// </summary>
    public Task ReceiveEvent(EventDetails details)
    {
        if(details.Type.HasFlag(Events.EventType.Restock))
        {
            RenewItem();
        }

        return Task.CompletedTask;
    }


    /// <summary>
    /// Empties the first active slot and returns a new copy of the prefab. It returns null when
    /// there is no prefab or every slot is already empty.
    /// </summary>
    public Item TakeItem()
    {
        if (itemPrefab == null)
        {
            return null;
        }
        foreach (var stockLocation in stockLocations)
        {
            if (stockLocation.gameObject.activeInHierarchy)
            {
                stockLocation.gameObject.SetActive(false);
                GameManagement.Instance.ItemRemoved(itemPrefab.info);
                var item = Instantiate(itemPrefab);
                // A static body keeps the copy from moving under physics until something changes
                // its body type.
                item.rb.bodyType = RigidbodyType2D.Static;
                return item;
            }
        }
        return null;
        
    }
    /// <summary>
    /// Reports ItemAdded only for slots that were hidden. For example, with three slots and one
    /// taken, exactly one addition is reported.
    /// </summary>
    public void RenewItem()
    {
        if (itemPrefab == null)
        {
            return;
        }
        foreach (var stockLocation in stockLocations)
        {
            if (!stockLocation.gameObject.activeInHierarchy)
            {
                GameManagement.Instance.ItemAdded(itemPrefab.info);
            }
            stockLocation.gameObject.SetActive(true);
        }
    }
}

/*
 * Shows an item on one shelf slot by applying the item's mesh and material to every mesh filter
 * and renderer beneath it, which are gathered once in Awake.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Items;

public class StockLocation : MonoBehaviour
{
    [HideInInspector] List<MeshFilter> meshFilters;
    [HideInInspector] List<MeshRenderer> meshRenderers;

    void Awake()
    {
        meshRenderers = GetComponentsInChildren<MeshRenderer>().ToList();
        meshFilters = GetComponentsInChildren<MeshFilter>().ToList();

        if(!(meshFilters.Any() && meshRenderers.Any()))
        {
            Debug.Log("Missing mesh renderers/filters.", this);
        }
    }

    /// <summary>
    /// Each child takes the same mesh and material from the item's info, so the slot shows a single
    /// item type throughout.
    /// </summary>
    public void setModel(Item aItem)
    {
        foreach(var meshFilter in meshFilters)
        {
            meshFilter.mesh = aItem.info.sharedMesh;
        }
        foreach(var meshRenderer in  meshRenderers)
        {
            meshRenderer.material = aItem.info.sharedMaterial;
        }
    }
}

/*
 * Gives other scripts a static handle to the camera's target group; it is set in Awake and cleared
 * on destroy only by the instance that holds it.
 */
using Cinemachine;
using UnityEngine;

/// <summary>
/// Keeps the players' carts in the camera's target group.
/// </summary>
public class CinemachineHelper : MonoBehaviour
{
    public static CinemachineHelper instance;

    [SerializeField] private CinemachineTargetGroup targetGroup;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public void AddTarget(Transform target, float weight, float radius)
    {
        targetGroup.AddMember(target, weight, radius);
    }

    public void RemoveTarget(Transform target)
    {
        targetGroup.RemoveMember(target);
    }
}

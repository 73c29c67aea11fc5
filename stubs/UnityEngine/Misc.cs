// Stands in for the rest of the Unity engine that the game names: asset bundles, navigation agents and inspector attributes.
using System;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public Object LoadAsset(string name, Type type)
        {
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            path.corners = new Vector3[] { transform.position, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    public sealed class NavMeshPath
    {
        public Vector3[] corners = new Vector3[0];
        public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
    }

    public enum NavMeshPathStatus
    {
        PathComplete,
        PathPartial,
        PathInvalid
    }
}

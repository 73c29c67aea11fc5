// Stands in for the rest of the Unity engine that the game names: asset bundles, navigation agents and the inspector attribute.
using System;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path)
        {
            return File.Exists(path) ? new AssetBundle { name = Path.GetFileNameWithoutExtension(path) } : null;
        }

        public Object LoadAsset(string name, Type type)
        {
            // the stand-in cannot read Unity's bundle format, so a bundle yields no assets
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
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

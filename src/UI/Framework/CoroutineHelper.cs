using UnityEngine;

// 在任意物体上运行协程 (GameObjectExt.StartCoroutine)
public class CoroutineHelper : MonoBehaviour
{
}

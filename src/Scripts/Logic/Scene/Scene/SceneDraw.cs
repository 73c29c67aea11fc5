/*
 * Copies a UI-built scene into plain mesh objects under a new node and then deactivates the
 * original. SceneOptimize creates a "far" child, and _FindSceneDraw walks the hierarchy depth
 * first. Effect-layer objects are cloned whole, and each UIPanel draw call becomes a GameObject
 * with a copied mesh, material and sorting order. Anything under an object named far_background is
 * placed under the far child, and a dictionary keeps each draw call from being copied twice.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneDraw
{
    public static void SceneOptimize(GameObject sceneMain, GameObject newNode)
    {
        GameObject farGo = new GameObject("far");
        farGo.transform.parent = newNode.transform;
        farGo.transform.localPosition = Vector3.zero;
        farGo.transform.localScale = Vector3.one;
        farGo.transform.localRotation = Quaternion.identity;

        Dictionary<UIDrawCall, bool> drawList = new Dictionary<UIDrawCall, bool>();
        _FindSceneDraw(sceneMain, ref drawList, newNode, farGo, false);
        // if far background is not empty
        if (farGo.transform.GetChildCount() > 0)
        {
            farGo.name = "far_background";
        }

        // The original is deactivated only after the walk, because the walk reads its live draw
        // calls and transforms.
        sceneMain.SetActive(false);
    }

    static void _FindSceneDraw(GameObject sceneObject, ref Dictionary<UIDrawCall, bool> drawList, GameObject newScene, GameObject farNode, bool bFar)
    {
        if (!bFar)
        {
            // Once bFar is set it is passed down, so every descendant of a far_background object
            // goes to the far node.
            bFar = sceneObject.name == "far_background";
        }
        bool bSkip = sceneObject.layer == LayerMask.NameToLayer("Effect");
        // Effect-layer objects are cloned with their whole subtree and are not descended into, so
        // panels beneath them are not converted separately.
        if (bSkip)
        {
            GameObject drawInstance = GameObject.Instantiate(sceneObject) as GameObject;
            if (!bFar)
                drawInstance.transform.parent = newScene.transform;
            else
                drawInstance.transform.parent = farNode.transform;
            // Setting the world position after parenting keeps the clone at the original spot,
            // while scale and rotation are copied as local values.
            drawInstance.transform.position = sceneObject.transform.position;
            drawInstance.transform.localScale = sceneObject.transform.localScale;
            drawInstance.transform.localRotation = sceneObject.transform.localRotation;
            return;
        }

        UIPanel panel = sceneObject.GetComponent<UIPanel>();
        if (panel != null)
        {
            foreach (UIDrawCall dc in panel.drawCalls)
            {
                bool exist = false;
                // The dictionary serves as a visited set keyed by draw call, so a draw call
                // reached through several panels is converted once.
                if (!drawList.TryGetValue(dc, out exist))
                {
                    drawList.Add(dc, true);

                    GameObject drawInstance = new GameObject(dc.name);
                    if (!bFar)
                        drawInstance.transform.parent = newScene.transform;
                    else
                        drawInstance.transform.parent = farNode.transform;
                    drawInstance.transform.position = dc.transform.position;
                    drawInstance.transform.localScale = dc.transform.localScale;
                    drawInstance.transform.localRotation = dc.transform.localRotation;
                    // The mesh and material are fresh copies, so the new object does not share
                    // them with the source draw call.
                    drawInstance.AddComponent<MeshFilter>().mesh = GameObject.Instantiate(dc.GetComponent<MeshFilter>().mesh) as Mesh;
                    Material m = new Material(dc.GetComponent<MeshRenderer>().material);
                    MeshRenderer mr = drawInstance.AddComponent<MeshRenderer>();
                    mr.material = m;
                    mr.sortingOrder = dc.GetComponent<MeshRenderer>().sortingOrder;

                    mr.castShadows = false;
                    mr.receiveShadows = false;
                    mr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                }
            }
        }
        // The recursion also enters the children of panels, not only plain objects.
        foreach (Transform child in sceneObject.transform)
        {
            _FindSceneDraw(child.gameObject, ref drawList, newScene, farNode, bFar);
        }
    }

}

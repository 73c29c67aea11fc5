/*
 * Create builds a named GameObject with its own new Mesh, a MeshFilter and a MeshRenderer. When a
 * texture is given, it sets that texture on the renderer's material, then either attaches the
 * object under parent or places it at parent's position. Destroy releases the object, the mesh and
 * that material.
 */
using UnityEngine;

/// <summary>
/// 场景里的单张贴图面片 (如影子)
/// </summary>
public class NiceSprite
{
    public GameObject mSprite;
    private Mesh mMesh;
    private Material mMaterial;

    // bAttach: 作为 parent 的子节点; 否则只放在 parent 的位置
    public static NiceSprite Create(string name, Texture texture, bool bAttach, GameObject parent)
    {
        NiceSprite sprite = new NiceSprite();
        sprite.mSprite = new GameObject(name);
        MeshFilter filter = sprite.mSprite.AddComponent<MeshFilter>();
        sprite.mMesh = new Mesh();
        filter.mesh = sprite.mMesh;
        MeshRenderer renderer = sprite.mSprite.AddComponent<MeshRenderer>();
        if (texture != null)
        {
            // Reading renderer.material makes a material instance for this renderer, which is why
            // Destroy destroys mMaterial.
            sprite.mMaterial = renderer.material;
            sprite.mMaterial.mainTexture = texture;
        }
        if (parent != null)
        {
            if (bAttach)
            {
                GameCommon.Attach(parent, sprite.mSprite);
                // An attached sprite takes the parent's layer; an unattached one only copies the
                // parent's position once and does not follow it.
                sprite.mSprite.layer = parent.layer;
            }
            else
            {
                sprite.mSprite.transform.position = parent.transform.position;
            }
        }
        return sprite;
    }

    public void SetMaterail(Material mat)
    {
        MeshRenderer renderer = mSprite.GetComponent<MeshRenderer>();
        if (renderer != null)
        {
            // A material set here is not held in mMaterial, so Destroy leaves it alone.
            renderer.material = mat;
        }
    }

    public void SetVisible(bool bVisible)
    {
        if (mSprite != null)
        {
            mSprite.SetActive(bVisible);
        }
    }

    public void Destroy()
    {
        if (mSprite != null)
        {
            GameObject.Destroy(mSprite);
            mSprite = null;
        }
        if (mMesh != null)
        {
            Object.Destroy(mMesh);
            mMesh = null;
        }
        if (mMaterial != null)
        {
            Object.Destroy(mMaterial);
            mMaterial = null;
        }
    }
}

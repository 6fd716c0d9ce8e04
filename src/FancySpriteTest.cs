/*
 * Reshapes the quad on mesh1 into a trapezoid at start, logs its vertices, and stores
 * four-component UVs at each corner. Each UV holds the corner's position in edge units plus the
 * edge width and height at that corner. It then starts a coroutine that swaps the sorting orders
 * of sprite1 and mesh2 every second, forever. Awake publishes the inspector material through the
 * static field for other code to read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FancySpriteTest : MonoBehaviour
{
    public MMSprite sprite1;
    public MeshRenderer mesh1;
    public MMSprite mesh2;
    public Texture2D texture2;
    public Material _meshSpriteMaterial;

    // THIS IS FOR TESTING
    public static Material meshSpriteMaterial;

    // vert indices
    private const int BL = 0;
    private const int BR = 1;
    private const int TL = 2;
    private const int TR = 3;

    private MaterialPropertyBlock mpb;

	protected void Awake()
    {
        if (_meshSpriteMaterial)
        {
            // Copied only when assigned, so an instance without a material leaves an earlier
            // static value in place.
            meshSpriteMaterial = _meshSpriteMaterial;
        }
    }

    protected void Start()
	{
		if (mesh1 == null)
        {
            return;
        }
        // Edits go to the shared mesh, so every renderer using that mesh sees the new shape.
        Mesh m = mesh1.GetComponent<MeshFilter>().sharedMesh;
        Vector3[] v = m.vertices;
        for (int i = 0; i < v.Length; i++)
        {
            Debug.Log(i.ToString() + ": " + v[i].ToString("0.000"));
        }
        // The right edge now spans y from -0.25 to 0.25, a height of 0.5, while the left edge
        // keeps its original height.
        v[BR].y = -0.25f;
        v[TR].y = 0.25f;
        m.vertices = v;
        m.RecalculateBounds();


        // now set the uvs so that we can treat this mesh like some kind of sprite
        Vector4[] uvs = new Vector4[4];
        float width, height;

        width = Mathf.Abs(v[BR].x - v[BL].x);
        height = Mathf.Abs(v[TL].y - v[BL].y);
        // Each corner gets xy from its 0 or 1 corner position scaled by the edge lengths there,
        // and zw from those lengths. With left corners at y = ±0.5 and x from -0.5 to 0.5 this
        // gives BL (0,0,1,1), BR (1,0,1,0.5), TR (1,0.5,1,0.5) and TL (0,1,1,1).
        uvs[BL] = new Vector4(width * 0.0f, height * 0.0f, width, height);
        Debug.Log("BL: " + uvs[BL].ToString("0.000"));

        width = Mathf.Abs(v[BL].x - v[BR].x);
        height = Mathf.Abs(v[TR].y - v[BR].y);
        uvs[BR] = new Vector4(width * 1.0f, height * 0.0f, width, height);
        Debug.Log("BR: " + uvs[BR].ToString("0.000"));

        width = Mathf.Abs(v[TR].x - v[TL].x);
        height = Mathf.Abs(v[BR].y - v[TR].y);
        uvs[TR] = new Vector4(width * 1.0f, height * 1.0f, width, height);
        Debug.Log("TR: " + uvs[TR].ToString("0.000"));

        width = Mathf.Abs(v[TL].x - v[TR].x);
        height = Mathf.Abs(v[BL].y - v[TL].y);
        uvs[TL] = new Vector4(width * 0.0f, height * 1.0f, width, height);
        Debug.Log("TL: " + uvs[TL].ToString("0.000"));

        m.SetUVs(0, uvs);
        StartCoroutine(Test1());
	}

    private System.Collections.IEnumerator Test1()
    {
        while (true)
        {
            // this will show that sorting mesh and sprite works
            sprite1.sortingOrder = 100;
            mesh2.sortingOrder = 101;
            // The loop ends only when the coroutine stops, for example when the GameObject is
            // deactivated or destroyed.
            yield return new WaitForSeconds(1.0f);
            sprite1.sortingOrder = 101;
            mesh2.sortingOrder = 100;
            yield return new WaitForSeconds(1.0f);
        }
    }
}

/*
 * Draws a fake shadow below Root each frame by casting a ray straight down against layer 13 and
 * drawing the shared shadow mesh there with a private copy of the material. Alpha fades with the
 * hit distance, and drawing is skipped once it is fully transparent. Width comes from the corners
 * of the renderer bounds captured in Start, transformed through Root.
 */
using UnityEngine;

public class DrinkingShadow : MonoBehaviour
{
    private FoodController fc;
    public Transform Root;
    public Material ShadowMaterial;
    private Material mat;
    private Color orgColor;
    private Color color;
    private float shadowDist;
    private Bounds AABB;

    void Start()
    {
        fc = FoodController.Instance;
        shadowDist = ToolRootController.Instance.ShadowDistance;
        // A copy, so per-object alpha changes stay off the shared material; destroyed in
        // OnDestroy.
        mat = new Material(ShadowMaterial);
        color = orgColor = mat.color;
        AABB = renderer.bounds;
    }

    void OnDestroy()
    {
        Destroy(mat);
    }

    public void Update()
    {
        RaycastHit hit;

        var pos = Root.position;

        if (Physics.Raycast(pos, Vector3.down, out hit, 1000, 1 << 13))
        {
            // Alpha falls linearly to zero as hit distance + 4 reaches shadowDist; e.g. shadowDist
            // 20 and distance 6 gives 1 - 10/20, half the original alpha.
            color.a = orgColor.a * Mathf.Clamp01(1f - ((hit.distance + 4f) / shadowDist));

            if (color.a == 0f)
            {
                return;
            }

            float w = computeWidth(ref AABB);

            pos.y += 2f;
            // Scales the mesh to 1.5x the projected width, the drop height plus 4, and 0.75x the
            // depth, with its origin 2 units above Root.
            var vecSize = new Vector3(w * 1.5f, hit.distance + 4f, AABB.size.z * 0.75f);
            var matrix = Matrix4x4.TRS(pos, Quaternion.identity, vecSize);

            mat.color = color;
            Graphics.DrawMesh(fc.ShadowMesh, matrix, mat, fc.FoodLayer, GameCamera.Instance.camera);
        }
    }

    /// <summary>
    /// Takes the x extent of the four front corners after Root's transform, so rotating Root widens
    /// the shadow.
    /// </summary>
    private float computeWidth(ref Bounds AABB)
    {
        var min = AABB.min;
        var max = AABB.max;

        var topLeft = new Vector3(min.x, max.y);
        var topRight = new Vector3(max.x, max.y);

        var bottomLeft = new Vector3(min.x, min.y);
        var bottomRight = new Vector3(max.x, min.y);

        topLeft = Root.TransformPoint(topLeft);
        topRight = Root.TransformPoint(topRight);
        bottomLeft = Root.TransformPoint(bottomLeft);
        bottomRight = Root.TransformPoint(bottomRight);

        var left = Mathf.Min(topLeft.x, topRight.x, bottomLeft.x, bottomRight.x);
        var right = Mathf.Max(topLeft.x, topRight.x, bottomLeft.x, bottomRight.x);

        return right - left;
    }

}

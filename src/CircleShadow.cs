/*
 * Builds a flat coloured mesh that covers a fixed 72 by 144 rectangle except for a round hole. The
 * hole has an undrawn inner disc, then a ring band whose alpha rises from 0 to the target alpha,
 * then solid colour from the ring out to the rectangle's corners. Awake builds the angle table,
 * sizes the arrays and lays out every triangle once. updateMesh then rewrites only vertex
 * positions and colours, so it can run again with new sizes. setByDatas copies per-mine values and
 * then either rebuilds the mesh or hides the object.
 */
using UnityEngine;

public class CircleShadow : MonoBehaviour
{
    MeshFilter meshFilter;
    /// <summary>
    /// Unit-circle offsets at 2*maxStep evenly spaced angles, starting at the top (0,1) and going
    /// clockwise through the right side; the second half is the first half negated, because sin and
    /// cos of θ+π are -sin θ and -cos θ.
    /// </summary>
    float[] dx;
    float[] dy;
    /// <summary>
    /// Number of arc points per half circle; the default 6 gives 12 ring points 30° apart. Awake
    /// sizes every array from it, so changing it afterwards makes updateMesh index past the arrays.
    /// </summary>
    public int maxStep = 6;
    /// <summary>
    /// When positive, each quadrant's arc is shifted by ±xSize and ±ySize and two extra points are
    /// added to each ring; like maxStep, these are read in Awake to size the arrays.
    /// </summary>
    public float ySize;
    public float xSize;
    /// <summary>
    /// Radius of the undrawn hole; gradientSize is the width of the band over which alpha climbs to
    /// targetAlpha.
    /// </summary>
    public float innerSize = 8f;
    public float gradientSize = 2f;
    public float targetAlpha = 0.75f;
    public Color baseColor = Color.black;
    /// <summary>
    /// Layout: the inner ring takes the first N = 2*maxStep + extra points, the outer ring follows
    /// at the same angles (outer N+i pairs with inner i), and the four rectangle corners come last.
    /// </summary>
    Vector3[] vertices;
    int[] indices;
    Color[] colors;

    void Awake()
    {
        int addXStep = 0;
        if (xSize > 0)
        {
            addXStep = 2;
        }
        int addYStep = 0;
        if (ySize > 0)
        {
            addYStep = 2;
        }

        // Example with maxStep 6: entry 0 is (0,1), entry 3 is (1,0), entry 6 is (0,-1) and entry
        // 9 is (-1,0).
        dx = new float[maxStep * 2];
        dy = new float[maxStep * 2];
        for (int i = 0; i < maxStep; i++)
        {
            dx[i] = Mathf.Sin(i * Mathf.PI / maxStep);
            dx[i + maxStep] = -dx[i];
            dy[i] = Mathf.Cos(i * Mathf.PI / maxStep);
            dy[i + maxStep] = -dy[i];
        }

        meshFilter = GetComponent<MeshFilter>();
        vertices = new Vector3[ maxStep * 4 + 4 + addXStep * 2 + addYStep * 2]; // 1 квадратиком
        // Fixed corners in the order top-right, bottom-right, bottom-left, top-left; they do not
        // scale with innerSize, so the solid area always ends at this border.
        vertices[maxStep * 4 + addXStep * 2 + addYStep * 2] = new Vector3(36, 72, 0);
        vertices[maxStep * 4 + 1 + addXStep * 2 + addYStep * 2] = new Vector3(36, -72, 0);
        vertices[maxStep * 4 + 2 + addXStep * 2 + addYStep * 2] = new Vector3(-36, -72, 0);
        vertices[maxStep * 4 + 3 + addXStep * 2 + addYStep * 2] = new Vector3(-36, 72, 0);
        colors = new Color[maxStep * 4 + 4 + addXStep * 2 + addYStep * 2]; // 1 квадратиком
        // Each ring point owns three triangles (two for the band quad, one fanning out to a
        // corner), and four filler triangles are added; with maxStep 6 and no shifts this is 36*3
        // + 12 = 120 indices.
        indices = new int[maxStep * 6 * 3 + 12 + addXStep * 9 + addYStep * 9];

        // 4 сектора

        int addStep2XDiapason = addXStep / 2;
        int addStep2YDiapason = addYStep / 2;
        // For ring point i, the block at 0 gets triangle (inner i, outer i, outer i+1), the block
        // at 3N gets (inner i, outer i+1, inner i+1), and the block at 6N gets (outer i, a corner,
        // outer i+1). The offsets are written as multiples of half of N.
        for (int i = 0; i < maxStep * 2 + addXStep + addYStep; ++i)
        {
            // Counts the quadrant boundaries already passed, which picks the corner (0 to 3) that
            // this point's outer edge fans to.
            int numberAddStep = 0;
            if (i >= maxStep / 2)
            {
                numberAddStep++;
            }
            if (i >= maxStep + addStep2XDiapason + addStep2YDiapason)
            {
                numberAddStep++;
            }
            if (i >= maxStep * 3.0f / 2 + addStep2XDiapason + addYStep)
            {
                numberAddStep++;
            }

            indices[(maxStep + addStep2XDiapason + addStep2YDiapason) * 0 * 3 + i * 3] = i;
            indices[(maxStep + addStep2XDiapason + addStep2YDiapason) * 2 * 3 + i * 3] = i;
            indices[(maxStep + addStep2XDiapason + addStep2YDiapason) * 4 * 3 + i * 3] = maxStep * 2 + i + addXStep + addYStep; ;

            indices[(maxStep + addStep2XDiapason + addStep2YDiapason) * 0 * 3 + i * 3 + 1] = maxStep * 2 + i + addXStep + addYStep;
            indices[(maxStep + addStep2XDiapason + addStep2YDiapason) * 4 * 3 + i * 3 + 1] = maxStep * 4 + numberAddStep + addXStep * 2 + addYStep * 2;
            // On the last point, i+1 would run past the ring, so it wraps to inner index 0 and
            // outer index N and closes the loop.
            if (i + 2 > maxStep * 2 + addXStep + addYStep)
            {
                indices[(maxStep + addStep2XDiapason + addStep2YDiapason) * 0 * 3 + i * 3 + 2] = maxStep * 2 + addXStep + addYStep;
                indices[(maxStep + addStep2XDiapason + addStep2YDiapason) * 2 * 3 + i * 3 + 1] = maxStep * 2 + addXStep + addYStep;
                indices[(maxStep + addStep2XDiapason + addStep2YDiapason) * 2 * 3 + i * 3 + 2] = 0;
                indices[(maxStep + addStep2XDiapason + addStep2YDiapason) * 4 * 3 + i * 3 + 2] = maxStep * 2 + addXStep + addYStep;
            }
            else
            {
                indices[(maxStep + addStep2XDiapason + addStep2YDiapason) * 0 * 3 + i * 3 + 2] = maxStep * 2 + i + 1 + addXStep + addYStep;
                indices[(maxStep + addStep2XDiapason + addStep2YDiapason) * 2 * 3 + i * 3 + 1] = maxStep * 2 + i + 1 + addXStep + addYStep;
                indices[(maxStep + addStep2XDiapason + addStep2YDiapason) * 2 * 3 + i * 3 + 2] = i + 1;
                indices[(maxStep + addStep2XDiapason + addStep2YDiapason) * 4 * 3 + i * 3 + 2] = maxStep * 2 + i + 1 + addXStep + addYStep;
            }

        }
        // квадратик
        indices[addYStep * 9 + addXStep * 9 + maxStep * 6 * 3 + 0] = maxStep * 2 + addXStep + addYStep;
        indices[addYStep * 9 + addXStep * 9 + maxStep * 6 * 3 + 1] = maxStep * 4 + 3 + addXStep * 2 + addYStep * 2;
        indices[addYStep * 9 + addXStep * 9 + maxStep * 6 * 3 + 2] = maxStep * 4 + addXStep * 2 + addYStep * 2;

        indices[addYStep * 9 + addXStep * 9 + maxStep * 6 * 3 + 3] = maxStep * 2 + maxStep / 2 + addXStep + addYStep + addYStep / 2;
        indices[addYStep * 9 + addXStep * 9 + maxStep * 6 * 3 + 4] = maxStep * 4 + addXStep * 2 + addYStep * 2;
        indices[addYStep * 9 + addXStep * 9 + maxStep * 6 * 3 + 5] = maxStep * 4 + 1 + addXStep * 2 + addYStep * 2;

        indices[addYStep * 9 + addXStep * 9 + maxStep * 6 * 3 + 6] = maxStep * 2 + maxStep + addXStep + addXStep / 2 + addYStep + addYStep / 2;
        indices[addYStep * 9 + addXStep * 9 + maxStep * 6 * 3 + 7] = maxStep * 4 + 1 + addXStep * 2 + addYStep * 2;
        indices[addYStep * 9 + addXStep * 9 + maxStep * 6 * 3 + 8] = maxStep * 4 + 2 + addXStep * 2 + addYStep * 2;

        indices[addYStep * 9 + addXStep * 9 + maxStep * 6 * 3 + 9] = maxStep * 2 + maxStep + maxStep / 2 + addXStep + addXStep / 2 + addYStep * 2;
        indices[addYStep * 9 + addXStep * 9 + maxStep * 6 * 3 + 10] = maxStep * 4 + 2 + addXStep * 2 + addYStep * 2;
        indices[addYStep * 9 + addXStep * 9 + maxStep * 6 * 3 + 11] = maxStep * 4 + 3 + addXStep * 2 + addYStep * 2;
        // Set before the first build so that setByDatas knows the arrays exist.
        awaked = true;
        updateMesh(innerSize, gradientSize, targetAlpha);
    }

    bool awaked;

    public void setByDatas(DataForMine mine)
    {
        if(mine.shadowAlpha > 0)
        {
            targetAlpha = mine.shadowAlpha;
            // Mine data is scaled by 5 into mesh units; for example, innerCircleSize 4 gives a
            // hole radius of 20.
            innerSize = mine.innerCircleSize * 5;
            gradientSize = mine.diffSize * 5;
            // Before Awake the arrays are null, so only the fields are stored; Awake's own
            // updateMesh call then picks them up.
            if(awaked)
                updateMesh(innerSize, gradientSize, targetAlpha);
            this.gameObject.SetActive(true);
        }
        else
        {
            // An alpha of zero or below hides the shadow entirely instead of building an invisible
            // mesh.
            this.gameObject.SetActive(false);
        }
    }

    public void updateMesh(float inner, float grad, float alpha)
    {
        // The inner ring gets alpha 0 and the outer ring and corners get the given alpha, so
        // vertex colour interpolation draws the fade across the band.
        Color alphaColor = baseColor;
        alphaColor.a = 0;

        Color betaColor = baseColor;
        betaColor.a = alpha;

        int addStepXDiapason = 0;
        int addStepYDiapason = 0;
        if (xSize > 0 || ySize > 0)
        {
            if (xSize > 0)
            {
                addStepXDiapason = 2;
            }
            if (ySize > 0)
            {
                addStepYDiapason = 2;
            }
            // Each quadrant's arc is offset by that quadrant's sign pair: top-right +x +y,
            // bottom-right +x -y, bottom-left -x -y, top-left -x +y. The points written inside the
            // if blocks sit at the boundary angles, where they fill the extra slots reserved in
            // Awake.
            for (int i = 0; i < maxStep / 2; ++i)
            {
                vertices[i] = new Vector3(dx[i] * inner + xSize, dy[i] * inner + ySize, 0);
                colors[i] = alphaColor;
                vertices[i + maxStep * 2 + addStepXDiapason + addStepYDiapason] = new Vector3(dx[i] * (inner + grad) + xSize, dy[i] * (inner + grad) + ySize, 0);
                colors[i + maxStep * 2 + addStepXDiapason + addStepYDiapason] = betaColor;
            }
            if (addStepYDiapason > 0)
            {
                vertices[maxStep / 2] = new Vector3(dx[maxStep / 2] * inner + xSize, dy[maxStep / 2] * inner - ySize, 0);
                colors[maxStep / 2] = alphaColor;
                vertices[maxStep / 2 + maxStep * 2 + addStepXDiapason + addStepYDiapason] = new Vector3(dx[maxStep / 2] * (inner + grad) + xSize, dy[maxStep / 2] * (inner + grad) - ySize, 0);
                colors[maxStep / 2 + maxStep * 2 + addStepXDiapason + addStepYDiapason] = betaColor;
            }

            for (int i = maxStep / 2; i < maxStep; ++i)
            {
                vertices[i + addStepYDiapason / 2] = new Vector3(dx[i] * inner + xSize, dy[i] * inner - ySize, 0);
                colors[i + addStepYDiapason / 2] = alphaColor;
                vertices[i + addStepYDiapason / 2 + maxStep * 2 + addStepXDiapason + addStepYDiapason] = new Vector3(dx[i] * (inner + grad) + xSize, dy[i] * (inner + grad) - ySize, 0);
                colors[i + addStepYDiapason / 2 + maxStep * 2 + addStepXDiapason + addStepYDiapason] = betaColor;
            }
            if (addStepXDiapason > 0)
            {
                vertices[maxStep + addStepYDiapason / 2] = new Vector3(dx[maxStep] * inner + xSize, dy[maxStep] * inner - ySize, 0);
                colors[maxStep + addStepYDiapason / 2] = alphaColor;
                vertices[maxStep + addStepYDiapason / 2 + maxStep * 2 + addStepXDiapason + addStepYDiapason] = new Vector3(dx[maxStep] * (inner + grad) + xSize, dy[maxStep] * (inner + grad) - ySize, 0);
                colors[maxStep + addStepYDiapason / 2 + maxStep * 2 + addStepXDiapason + addStepYDiapason] = betaColor;
            }
            for (int i = maxStep; i < maxStep + maxStep / 2; ++i)
            {
                vertices[i + addStepYDiapason / 2 + addStepXDiapason / 2] = new Vector3(dx[i] * inner - xSize, dy[i] * inner - ySize, 0);
                colors[i + addStepYDiapason / 2 + addStepXDiapason / 2] = alphaColor;
                vertices[i + maxStep * 2 + addStepXDiapason + addStepYDiapason + addStepYDiapason / 2 + addStepXDiapason / 2] = new Vector3(dx[i] * (inner + grad) - xSize, dy[i] * (inner + grad) - ySize, 0);
                colors[i + maxStep * 2 + addStepXDiapason + addStepYDiapason + addStepYDiapason / 2 + addStepXDiapason / 2] = betaColor;
            }
            if (addStepYDiapason > 0)
            {
                vertices[(maxStep + maxStep / 2) + addStepXDiapason / 2 + addStepYDiapason / 2] = new Vector3(dx[maxStep + maxStep / 2] * inner - xSize, dy[maxStep + maxStep / 2] * inner - ySize, 0);
                colors[(maxStep + maxStep / 2) + addStepXDiapason / 2 + addStepYDiapason / 2] = alphaColor;
                vertices[(maxStep + maxStep / 2) + maxStep * 2 + addStepXDiapason + addStepYDiapason + addStepXDiapason / 2 + addStepYDiapason / 2] = new Vector3(dx[maxStep + maxStep / 2] * (inner + grad) - xSize, dy[maxStep + maxStep / 2] * (inner + grad) - ySize, 0);
                colors[(maxStep + maxStep / 2) + maxStep * 2 + addStepXDiapason + addStepYDiapason + addStepXDiapason / 2 + addStepYDiapason / 2] = betaColor;
            }
            
            for (int i = maxStep + maxStep / 2; i < maxStep * 2; ++i)
            {
                vertices[i + addStepYDiapason + addStepXDiapason / 2] = new Vector3(dx[i] * inner - xSize, dy[i] * inner + ySize, 0);
                colors[i + addStepYDiapason + addStepXDiapason / 2] = alphaColor;
                vertices[i + maxStep * 2 + addStepXDiapason + addStepXDiapason / 2 + addStepYDiapason * 2] = new Vector3(dx[i] * (inner + grad) - xSize, dy[i] * (inner + grad) + ySize, 0);
                colors[i + maxStep * 2 + addStepXDiapason + addStepXDiapason / 2 + addStepYDiapason * 2] = betaColor;
            }
            if (addStepXDiapason > 0)
            {
                vertices[maxStep * 2 + addStepXDiapason / 2 + addStepYDiapason] = new Vector3(dx[0] * inner - xSize, dy[0] * inner + ySize, 0);
                colors[maxStep * 2 + addStepXDiapason / 2 + addStepYDiapason] = alphaColor;
                vertices[maxStep * 4 + addStepXDiapason + addStepXDiapason / 2 + addStepYDiapason * 2] = new Vector3(dx[0] * (inner + grad) - xSize, dy[0] * (inner + grad) + ySize, 0);
                colors[maxStep * 4 + addStepXDiapason + addStepXDiapason / 2 + addStepYDiapason * 2] = betaColor;
            }
        }
        else
        {
            // Round case: with maxStep 6, inner 8 and grad 2, point 3 lands at (8,0) on the inner
            // ring and at (10,0) on the outer ring.
            for (int i = 0; i < maxStep * 2; ++i)
            {
                vertices[i] = new Vector3(dx[i] * inner, dy[i] * inner, 0);
                colors[i] = alphaColor;
                vertices[i + maxStep * 2] = new Vector3(dx[i] * (inner + grad), dy[i] * (inner + grad), 0);
                colors[i + maxStep * 2] = betaColor;
            }
        }

        // Corners share the outer colour, so everything from the ring out to the border is one
        // solid tint.
        colors[maxStep * 4 + addStepXDiapason * 2 + addStepYDiapason * 2] = betaColor;
        colors[maxStep * 4 + 1 + addStepXDiapason * 2 + addStepYDiapason * 2] = betaColor;
        colors[maxStep * 4 + 2 + addStepXDiapason * 2 + addStepYDiapason * 2] = betaColor;
        colors[maxStep * 4 + 3 + addStepXDiapason * 2 + addStepYDiapason * 2] = betaColor;


        // In Unity, reading meshFilter.mesh gives this object its own mesh instance, so rebuilding
        // one shadow leaves others that use the same asset unchanged.
        Mesh mesh = meshFilter.mesh;

        // Triangles are assigned last because Unity checks every index against the vertex array
        // that is currently set.
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.colors = colors;
        mesh.triangles = indices;
    }
} // class

/*
 * Row-major 3x4 affine transform kept by value, so copies are independent. Rotate, Flip and Scale
 * premultiply the current matrix through Apply, so each new step acts on the result of the earlier
 * ones, including an earlier translation; Translate only adds to the offset column. Call
 * SetIdentity first, because a default Pose is all zeros and maps every point to the origin.
 */
using System;

// An affine 3D placement; each call applies its step after the ones before it.
internal struct Pose
{
    private float m00, m01, m02, m03;
    private float m10, m11, m12, m13;
    private float m20, m21, m22, m23;

    public void SetIdentity()
    {
        m00 = 1f; m01 = 0f; m02 = 0f; m03 = 0f;
        m10 = 0f; m11 = 1f; m12 = 0f; m13 = 0f;
        m20 = 0f; m21 = 0f; m22 = 1f; m23 = 0f;
    }

    // Turns in the screen plane (about Z), degrees clockwise on the y-down screen.
    public void Rotate(float angle)
    {
        double radians = angle * Math.PI / 180.0;
        float c = (float)Math.Cos(radians);
        float s = (float)Math.Sin(radians);
        // With y pointing down, this rotation turns +X towards +Y, i.e. clockwise on screen; e.g.
        // 90 degrees maps (1,0) to (0,1).
        Apply(c, -s, 0f, s, c, 0f, 0f, 0f, 1f);
    }

    // Turns about the vertical (Y) axis, mirroring the shape at 180 degrees.
    public void Flip(float angle)
    {
        double radians = angle * Math.PI / 180.0;
        float c = (float)Math.Cos(radians);
        float s = (float)Math.Sin(radians);
        // Rotation about Y mixes X and Z; at 180 degrees both X and Z are negated, which mirrors
        // the shape left to right.
        Apply(c, 0f, s, 0f, 1f, 0f, -s, 0f, c);
    }

    public void Scale(float factor)
    {
        Scale(factor, factor, factor);
    }

    public void Scale(float x, float y, float z)
    {
        Apply(x, 0f, 0f, 0f, y, 0f, 0f, 0f, z);
    }

    public void Translate(float x, float y, float z)
    {
        m03 += x;
        m13 += y;
        m23 += z;
    }

    public void TransformPoint(float x, float y, float z, out float outX, out float outY, out float outZ)
    {
        outX = m00 * x + m01 * y + m02 * z + m03;
        outY = m10 * x + m11 * y + m12 * z + m13;
        outZ = m20 * x + m21 * y + m22 * z + m23;
    }

    private void Apply(float a00, float a01, float a02, float a10, float a11, float a12, float a20, float a21, float a22)
    {
        // New matrix = A times the current one; every entry is computed before any is written, so
        // none is read after it changed, and the offset column is transformed too because
        // translation came earlier.
        float n00 = a00 * m00 + a01 * m10 + a02 * m20;
        float n01 = a00 * m01 + a01 * m11 + a02 * m21;
        float n02 = a00 * m02 + a01 * m12 + a02 * m22;
        float n03 = a00 * m03 + a01 * m13 + a02 * m23;
        float n10 = a10 * m00 + a11 * m10 + a12 * m20;
        float n11 = a10 * m01 + a11 * m11 + a12 * m21;
        float n12 = a10 * m02 + a11 * m12 + a12 * m22;
        float n13 = a10 * m03 + a11 * m13 + a12 * m23;
        float n20 = a20 * m00 + a21 * m10 + a22 * m20;
        float n21 = a20 * m01 + a21 * m11 + a22 * m21;
        float n22 = a20 * m02 + a21 * m12 + a22 * m22;
        float n23 = a20 * m03 + a21 * m13 + a22 * m23;
        m00 = n00; m01 = n01; m02 = n02; m03 = n03;
        m10 = n10; m11 = n11; m12 = n12; m13 = n13;
        m20 = n20; m21 = n21; m22 = n22; m23 = n23;
    }
}

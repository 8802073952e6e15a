/*
 * Axis-aligned box that keeps its eight corners so it can be refitted after a matrix transform,
 * and tests overlap against other boxes and spheres. Setting Min or Max, or the two-argument
 * constructor, rebuilds the source corners. Transform maps those corners and overwrites the
 * Min/Max fields directly without rebuilding them, so repeated Transform calls each start from the
 * corners last built from Min/Max, not from the previous transformed result.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner
{
    public class BoundingBoxEx
    {
        protected Vector3                   m_Min;
        public Vector3                      Min
        {
            get { return m_Min; }
            set { m_Min = value; ComputeVertices(); }
        }
        protected Vector3                   m_Max;
        public Vector3                      Max
        {
            get { return m_Max; }
            set { m_Max = value; ComputeVertices(); }
        }
        /// <summary>
        /// Built only by ComputeVertices and read by Transform; m_VerticesXForm holds the latest
        /// mapped copy.
        /// </summary>
        protected Vector3[]                 m_Vertices      = new Vector3[8];       // source box
        protected Vector3[]                 m_VerticesXForm = new Vector3[8];       // transformed box


        /// <summary>
        /// Corners stay at the array default of all zeros until Min or Max is assigned.
        /// </summary>
        public BoundingBoxEx()
        {
            m_Min   = Vector3.Zero;
            m_Max   = Vector3.Zero;
        }

        public BoundingBoxEx(Vector3 pMin, Vector3 pMax)
        {
            m_Min   = pMin;
            m_Max   = pMax;
            ComputeVertices();
        }

        /// <summary>
        /// Indices 0–3 lie on the Min.Y face and 4–7 on the Max.Y face, each face walking the same
        /// X/Z pattern.
        /// </summary>
        protected void ComputeVertices()
        {
            m_Vertices[0].X = m_Min.X; m_Vertices[0].Y = m_Min.Y; m_Vertices[0].Z = m_Min.Z;
            m_Vertices[1].X = m_Min.X; m_Vertices[1].Y = m_Min.Y; m_Vertices[1].Z = m_Max.Z;
            m_Vertices[2].X = m_Max.X; m_Vertices[2].Y = m_Min.Y; m_Vertices[2].Z = m_Max.Z;
            m_Vertices[3].X = m_Max.X; m_Vertices[3].Y = m_Min.Y; m_Vertices[3].Z = m_Min.Z;
            m_Vertices[4].X = m_Min.X; m_Vertices[4].Y = m_Max.Y; m_Vertices[4].Z = m_Min.Z;
            m_Vertices[5].X = m_Min.X; m_Vertices[5].Y = m_Max.Y; m_Vertices[5].Z = m_Max.Z;
            m_Vertices[6].X = m_Max.X; m_Vertices[6].Y = m_Max.Y; m_Vertices[6].Z = m_Max.Z;
            m_Vertices[7].X = m_Max.X; m_Vertices[7].Y = m_Max.Y; m_Vertices[7].Z = m_Min.Z;
        }

        /// <summary>
        /// The result is the axis-aligned box around the mapped corners, which can be larger than
        /// the rotated box: a cube from -0.5 to 0.5 turned 45° about Y gets X and Z bounds of about
        /// -0.707 to 0.707.
        /// </summary>
        public void Transform(Matrix pXFormMatrix)
        {
            for (int v = 0; v < 8; v++)
            {
                m_VerticesXForm[v] = Vector3.Transform(m_Vertices[v], pXFormMatrix);
                // The first corner seeds both bounds so no earlier Min/Max leaks into the result.
                if (v == 0)
                {
                    m_Min = m_VerticesXForm[v];
                    m_Max = m_VerticesXForm[v];
                }
                else
                {
                    m_Min = Vector3.Min(m_Min, m_VerticesXForm[v]);
                    m_Max = Vector3.Max(m_Max, m_VerticesXForm[v]);
                }
            }
        }

        public bool Intersect(BoundingBoxEx pBoundingBoxEx)
        {
            // Strict comparisons mean boxes that only touch do not intersect: if this Max.X is 1
            // and the other Min.X is 1, 1 - 1 > 0 is false.
            bool x = (m_Max.X - pBoundingBoxEx.m_Min.X) > 0 && (pBoundingBoxEx.m_Max.X - m_Min.X) > 0;
            bool y = (m_Max.Y - pBoundingBoxEx.m_Min.Y) > 0 && (pBoundingBoxEx.m_Max.Y - m_Min.Y) > 0;
            bool z = (m_Max.Z - pBoundingBoxEx.m_Min.Z) > 0 && (pBoundingBoxEx.m_Max.Z - m_Min.Z) > 0;
            return (x && y && z);
        }


        /// <summary>
        /// Sums squared distances only on axes where the centre lies outside the box, giving the
        /// squared distance to the nearest box point; a centre inside gives 0. With a box from 0 to
        /// 1 and centre (2, 0.5, 0.5), radius 1, the sum is 1, not below 1, so a tangent sphere
        /// does not count.
        /// </summary>
        public bool Intersect(BoundingSphere pBoundingSphere)
        {
            // find min dist between point and rectangle
            Single       intersectionSquaredDist = 0.0f;
            if (pBoundingSphere.Center.X < m_Min.X) intersectionSquaredDist += (m_Min.X - pBoundingSphere.Center.X) * (m_Min.X - pBoundingSphere.Center.X);
            else if (pBoundingSphere.Center.X > m_Max.X) intersectionSquaredDist += (pBoundingSphere.Center.X - m_Max.X) * (pBoundingSphere.Center.X - m_Max.X);

            if (pBoundingSphere.Center.Y < m_Min.Y) intersectionSquaredDist += (m_Min.Y - pBoundingSphere.Center.Y) * (m_Min.Y - pBoundingSphere.Center.Y);
            else if (pBoundingSphere.Center.Y > m_Max.Y) intersectionSquaredDist += (pBoundingSphere.Center.Y - m_Max.Y) * (pBoundingSphere.Center.Y - m_Max.Y);

            if (pBoundingSphere.Center.Z < m_Min.Z) intersectionSquaredDist += (m_Min.Z - pBoundingSphere.Center.Z) * (m_Min.Z - pBoundingSphere.Center.Z);
            else if (pBoundingSphere.Center.Z > m_Max.Z) intersectionSquaredDist += (pBoundingSphere.Center.Z - m_Max.Z) * (pBoundingSphere.Center.Z - m_Max.Z);

            return (intersectionSquaredDist < (pBoundingSphere.Radius * pBoundingSphere.Radius));
        }

    }
}

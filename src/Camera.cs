using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner
{
    /// <summary>
    /// Basic Camera class for XNA.
    /// </summary>
    public class Camera
    {
        private Vector3 m_vPosition; // Position of the camera
        private Vector3 m_vUp; // Up Vector
        private Vector3 m_vRight; // Right Vector
        private Vector3 m_vView; // View Direction Vector
        private Vector3 m_vLookAt; // Position of the point the camera looks at

        private float m_fFOV; // Field Of View
        private float m_fNearPlane; // Near Clipping Plane
        private float m_fFarPlane; // Far Clipping Plane

        private float m_fAspectRatio;

        public Vector3 Position
        {
            get { return m_vPosition; }
            set { m_vPosition = value; }
        }
        public Vector3 Up
        {
            get { return m_vUp; }
            set { m_vUp = value; }
        }
        public Vector3 Right
        {
            get { return m_vRight; }
        }
        public Vector3 View
        {
            get { return m_vView; }
            set
            {
                m_vView = value;
                // View is normalized first so that the Right and Up vectors rebuilt from it are
                // unit length and perpendicular.
                m_vView.Normalize();
                // Right Vector is usually the cross product of Up Vector and View Direction Vector
                m_vRight = Vector3.Cross(m_vUp, m_vView);
                m_vRight.Normalize();
                // Compute proper Up Vector
                m_vUp = Vector3.Cross(m_vView, m_vRight);
                m_vUp.Normalize();
            }
        }

        public Vector3 LookAt
        {
            get
            {
                // Where the camera is looking
                m_vLookAt = m_vPosition + m_vView;
                // LookAt is always one unit in front of Position, because View is kept normalized.
                return m_vLookAt;
            }
            set
            {
                // The mutator is used to camera our view direction
                m_vLookAt = value;
                // Setting LookAt only changes the direction; a target equal to Position gives a
                // zero vector, which cannot be normalized.
                View = m_vLookAt - m_vPosition;
            }
        }

        public float FOV
        {
            get { return m_fFOV; }
            set { m_fFOV = value; }
        }
        public float NearPlane
        {
            get { return m_fNearPlane; }
            set { m_fNearPlane = value; }
        }
        public float FarPlane
        {
            get { return m_fFarPlane; }
            set { m_fFarPlane = value; }
        }
        public float AspectRatio
        {
            get { return m_fAspectRatio; }
            set { m_fAspectRatio = value; }
        }

        /// <summary>
        /// The game argument is not used; AspectRatio stays zero until a caller sets it.
        /// </summary>
        public Camera(Game game)
        {
            m_vPosition = new Vector3(0.0f, 0.0f, 0.0f);
            m_vUp = new Vector3(0.0f, 1.0f, 0.0f);
            m_vView = new Vector3(0.0f, 0.0f, 1.0f);

            m_vRight = Vector3.Cross(m_vUp, m_vView);
            m_vRight.Normalize();

            // 90 is stored as given; BaseWorld replaces it with PI/2, and SkyCube passes FOV
            // straight to CreatePerspectiveFieldOfView, which expects radians.
            m_fFOV = 90.0f;
            m_fNearPlane = 0.1f;
            m_fFarPlane = 1000.0f;
        }

        public void Rotate(float pRotation, Vector3 pAxis)
        {
            // Create a matrix from the axis and angle
            Matrix mxRotation = Matrix.CreateFromAxisAngle(pAxis, pRotation);

            // Rotate the view direction around the axis
            m_vView = Vector3.Transform(m_vView, mxRotation);
            // Renormalizing after every rotation keeps rounding errors from shrinking or
            // stretching View over many frames.
            m_vView.Normalize();

            // Right Vector is usually the cross product of Up Vector and View Direction Vector
            m_vRight = Vector3.Cross(m_vUp, m_vView);
            m_vRight.Normalize();

            // Compute proper Up Vector
            m_vUp = Vector3.Cross(m_vView, m_vRight);
            m_vUp.Normalize();
        }

        public void MoveForeward(float fStep)
        {
            // The step is in world units along View, so a unit-length View keeps the speed the
            // same in every direction.
            m_vPosition += m_vView * fStep;
        }

        public void MoveBackward(float fStep)
        {
            m_vPosition -= m_vView * fStep;
        }

        public void MoveRight(float fStep)
        {
            m_vPosition += m_vRight * fStep;
        }

        public void MoveLeft(float fStep)
        {
            m_vPosition -= m_vRight * fStep;
        }

        public void Set(float fPosX, float fPosY, float fPosZ)
        {
            m_vPosition.X = fPosX;
            m_vPosition.Y = fPosY;
            m_vPosition.Z = fPosZ;
        }

        public void Set(Vector3 vPos)
        {
            Set(vPos.X, vPos.Y, vPos.Z);
        }
    }
}

/*
 * Renders the scene into a 512-pixel color cube render target, one face at a time, from one shared
 * camera. A caller calls BeginRenderFace with a face and a position, draws the scene through
 * FaceCamera, then calls EndRenderFace to resolve that face. Repeating this for the six faces
 * fills the cube. The same camera serves every face, and only its position, view and up vectors
 * change between calls.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace SkyBurner
{
    public class DynamicCubeEnvironmentMap : BaseObject
    {
        public Camera FaceCamera
        {
            get { return m_cubeMapCamera; }
        }

        public RenderTargetCube CubeMapRenderTarget
        {
            get { return m_cubeMapRenderTarget; }
        }

        private Camera m_cubeMapCamera;
        private RenderTargetCube m_cubeMapRenderTarget;

        private Vector3[] m_viewDirections = new Vector3[6];

        public DynamicCubeEnvironmentMap(BaseGame game)
            : base(game)
        {
            m_cubeMapCamera = new Camera(game);
            m_cubeMapCamera.Position = new Vector3(0, 0, 0);
            m_cubeMapCamera.Up = new Vector3(0, 1, 0);
            m_cubeMapCamera.View = new Vector3(0, 0, 1);
            m_cubeMapCamera.NearPlane = 0.1f;
            m_cubeMapCamera.FarPlane = 8000.0f;
            // A 90-degree field of view with an aspect ratio of 1 makes each frustum cover exactly
            // one square cube face, so the six faces together see every direction.
            m_cubeMapCamera.FOV = MathHelper.PiOver2;
            m_cubeMapCamera.AspectRatio = 1.0f;

            // The cube has an edge length of 512, one mip level and 32-bit color, and its faces
            // are written by BeginRenderFace and EndRenderFace pairs.
            m_cubeMapRenderTarget =
            new RenderTargetCube(m_Game.GraphicsDevice, 512, 1, SurfaceFormat.Color);
        }


        /// <summary>
        /// Must be followed by scene drawing and then EndRenderFace. The position moves the shared
        /// camera on every call, so passing the same point for all six faces captures the
        /// surroundings of that point.
        /// </summary>
        public void BeginRenderFace(GraphicsDevice pGraphicsDevice, CubeMapFace pFace, Vector3 pPosition)
        {
            m_cubeMapCamera.Position = pPosition;

            switch (pFace)
            {
                case CubeMapFace.PositiveZ:
                    pGraphicsDevice.SetRenderTarget(0, m_cubeMapRenderTarget, CubeMapFace.PositiveZ);
                    m_cubeMapCamera.View = Vector3.UnitZ;
                    m_cubeMapCamera.Up = Vector3.UnitY;
                    break;


                case CubeMapFace.PositiveX:
                    pGraphicsDevice.SetRenderTarget(0, m_cubeMapRenderTarget, CubeMapFace.PositiveX);
                    m_cubeMapCamera.View = -Vector3.UnitX;
                    m_cubeMapCamera.Up = Vector3.UnitY;
                    break;

                case CubeMapFace.NegativeZ:
                    pGraphicsDevice.SetRenderTarget(0, m_cubeMapRenderTarget, CubeMapFace.NegativeZ);
                    m_cubeMapCamera.View = -Vector3.UnitZ;
                    m_cubeMapCamera.Up = Vector3.UnitY;
                    break;

                case CubeMapFace.NegativeX:
                    pGraphicsDevice.SetRenderTarget(0, m_cubeMapRenderTarget, CubeMapFace.NegativeX);
                    m_cubeMapCamera.View = Vector3.UnitX;
                    m_cubeMapCamera.Up = Vector3.UnitY;
                    break;

                case CubeMapFace.PositiveY:
                    pGraphicsDevice.SetRenderTarget(0, m_cubeMapRenderTarget, CubeMapFace.PositiveY);
                    // Looking straight up or down, the usual Y up vector would be parallel to the
                    // view, so the two Y faces use a Z axis as up instead.
                    m_cubeMapCamera.View = Vector3.UnitY;
                    m_cubeMapCamera.Up = -Vector3.UnitZ;
                    break;

                case CubeMapFace.NegativeY:
                    pGraphicsDevice.SetRenderTarget(0, m_cubeMapRenderTarget, CubeMapFace.NegativeY);
                    m_cubeMapCamera.View = -Vector3.UnitY;
                    m_cubeMapCamera.Up = Vector3.UnitZ;
                    break;

            }

            // The clear comes after the target is selected, so it clears only the chosen face and
            // earlier contents don't show through.
            pGraphicsDevice.Clear(Color.Black);
        }

        public void EndRenderFace(GraphicsDevice pGraphicsDevice)
        {
            // Resolving copies the rendered face into the cube texture; without it, that face's
            // drawing would not reach the texture for later reads.
            pGraphicsDevice.ResolveRenderTarget(0);
        }

    }
}

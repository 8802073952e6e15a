using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;

namespace SkyBurner
{
    /// <summary>
    /// Holds the objects that a level file's DynamicCode element places. SkyBurnerWorld.Load
    /// calls its public methods by name, with the world and a property bag of the element.
    /// </summary>
    public class DynamicCodeManager : BaseObject
    {
        protected Collection<BaseDrawableObject> m_dynamicObjects = new Collection<BaseDrawableObject>();

        public DynamicCodeManager(BaseGame game)
            : base(game)
        {
        }

        /// <summary>
        /// Places reflecting water that mirrors the world's sky cube; reads PatchSize, Scale and
        /// Level.
        /// </summary>
        public void AddWater(SkyBurnerWorld pWorld, XMLPropertyBag pPropertyBag)
        {
            Water water = new Water(m_Game);
            water.InitWaterMesh(m_Game.GraphicsDevice,
                                pPropertyBag.GetValue<int>("PatchSize", XMLPropertyBagValueType.vtInteger),
                                pPropertyBag.GetValue<float>("Scale", XMLPropertyBagValueType.vtFloat),
                                pPropertyBag.GetValue<float>("Level", XMLPropertyBagValueType.vtFloat));
            water.CubeMapTexture = pWorld.SkyCube.Texture;

            m_dynamicObjects.Add(water);
        }

        public void Update(GameTime gameTime, Camera pActiveCamera)
        {
            foreach (BaseDrawableObject o in m_dynamicObjects)
                o.Update(gameTime, pActiveCamera);
        }

        public void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            foreach (BaseDrawableObject o in m_dynamicObjects)
                o.Draw(gameTime, pActiveCamera);
        }
    }
}

/*
 * Spawns one collectible bonus at a time ahead of the camera and applies it when the player
 * touches it. Every 10 seconds of game time, a random Health, Rocket or Shield item replaces the
 * current one. BonusItem spins its model and gives it the camera's view and projection on each
 * update. When the item touches the player's bounding box, the manager plays a sound, raises the
 * matching value in SkyBurnerGlobal and clears the item. The three models are loaded once and
 * shared by every item of the same type.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner
{
    /// <summary>
    /// Class to manage the bonus item
    /// </summary>
    public class SkyBurnerBonusManager : SkyBurnerWorldObject
    {
        private enum BonusType
        {
            Health,
            Rocket,
            Shield
        };

        /// <summary>
        /// Base mood class for bonus items
        /// </summary>
        private class BonusItem : BaseDrawableObject
        {
            public BonusItem(BaseGame baseGame, Vector3 pPosition, MOODModel pBonusModel, BonusType pBonusType)
                : base(baseGame)
            {
                m_vPosition = pPosition;
                m_bonusModel = pBonusModel;
                m_fSpinIncrement = 0.0f;
                m_bonusType = pBonusType;
            }

            public override void Update(GameTime gameTime, Camera pActiveCamera)
            {
                base.Update(gameTime, pActiveCamera);

                // Rotation comes before translation so the model spins about its own vertical axis
                // at the spawn point. The matrices are set on every update because the model
                // instance is shared between items.
                m_bonusModel.WorldMatrix = Matrix.CreateRotationY(m_fSpinIncrement) * Matrix.CreateTranslation(m_vPosition);
                m_bonusModel.ViewMatrix = Matrix.CreateLookAt(pActiveCamera.Position, pActiveCamera.LookAt, pActiveCamera.Up);
                m_bonusModel.ProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(pActiveCamera.FOV, pActiveCamera.AspectRatio, pActiveCamera.NearPlane, pActiveCamera.FarPlane);
                m_bonusModel.Update(gameTime, pActiveCamera);

                // The angle grows by a fixed 0.04 radians on each update call.
                m_fSpinIncrement += 0.04f;
            }

            public override void Draw(GameTime gameTime, Camera pActiveCamera)
            {
                base.Draw(gameTime, pActiveCamera);

                m_bonusModel.Draw(gameTime, pActiveCamera);
            }

            public BoundingBoxEx BoundingBox
            {
                // The box comes from the shared model, whose world matrix was last set by this
                // item's Update.
                get { return m_bonusModel.BoundingBox; }
            }

            public BonusType Type 
            {
                get { return m_bonusType; }
            }
            
            Vector3 m_vPosition;
            MOODModel m_bonusModel;
            float m_fSpinIncrement;
            BonusType m_bonusType;
        }

        
        public SkyBurnerBonusManager(BaseGame game, SkyBurnerWorld pSkyBurnerWorld)
            : base(game, pSkyBurnerWorld)
        {
            m_moodHealth = new MOODModel(game, "Data\\Models\\bonus_health.mood");
            m_moodRocket = new MOODModel(game, "Data\\Models\\bonus_rocket.mood");
            m_moodShield = new MOODModel(game, "Data\\Models\\bonus_shield.mood");

            m_randomGen = new Random();
            m_activeBonusItem = null;
            // Zero means no spawn time has been recorded yet; the first Update only records the
            // current time, so the first bonus appears 10 seconds later.
            m_fLastBonusSpawn = 0.0f;
        }

        public override void Update(GameTime gameTime, Camera pActiveCamera)
        {
            base.Update(gameTime, pActiveCamera);

            if (m_fLastBonusSpawn == 0)
            {
                m_fLastBonusSpawn = (float)gameTime.TotalGameTime.TotalMilliseconds;
            }
            else
            {
                // At each spawn, Next(0, 100) yields 0 to 99 and modulo 3 maps that onto the three
                // enum values. For example, 57 % 3 = 0 selects Health; over 0 to 99, Health gets
                // 34 values and the others 33 each.
                if (gameTime.TotalGameTime.TotalMilliseconds - m_fLastBonusSpawn >= 10000)
                {
                    // Spawn bonus
                    BonusType pSpawnBonus = (BonusType)(m_randomGen.Next(0, 100) % 3);
                    // The item appears 200 units along +Z from the camera position.
                    Vector3 pSpawnPosition = pActiveCamera.Position;

                    pSpawnPosition.Z += 200.0f;

                    // Only one item is kept, so an uncollected item is replaced by the new one.
                    switch (pSpawnBonus)
                    {
                        case BonusType.Health:
                            m_activeBonusItem = new BonusItem(m_Game, pSpawnPosition, m_moodHealth, pSpawnBonus);
                            break;
                        case BonusType.Rocket:
                            m_activeBonusItem = new BonusItem(m_Game, pSpawnPosition, m_moodRocket, pSpawnBonus);
                            break;
                        case BonusType.Shield:
                            m_activeBonusItem = new BonusItem(m_Game, pSpawnPosition, m_moodShield, pSpawnBonus);
                            break;
                    }

                    m_fLastBonusSpawn = (float)gameTime.TotalGameTime.TotalMilliseconds;
                }
            }

            if (m_activeBonusItem != null)
            {
                m_activeBonusItem.Update(gameTime, pActiveCamera);

                // Collection is tested on each update with the player's box against the item's
                // box.
                if (m_skyBurnerWorld.Player.BoundingBox.Intersect(m_activeBonusItem.BoundingBox) == true)
                {
                    // got it!
                    switch (m_activeBonusItem.Type)
                    {
                        case BonusType.Health:
                            m_Game.SoundManager.PlaySound("bonus_health");
                            SkyBurnerGlobal.IncrementEnergy(10);
                            break;
                        case BonusType.Rocket:
                            m_Game.SoundManager.PlaySound("bonus_rocket");
                            SkyBurnerGlobal.IncrementRocket();
                            break;
                        case BonusType.Shield:
                            m_Game.SoundManager.PlaySound("bonus_rocket");
                            SkyBurnerGlobal.IncrementShield(25);
                            break;
                    }

                    // Clearing the item right after applying it makes each bonus count once.
                    m_activeBonusItem = null;
                }
            }
        }

        public override void Draw(GameTime gameTime, Camera pActiveCamera)
        {
            base.Draw(gameTime, pActiveCamera);

            if (m_activeBonusItem != null)
            {
                m_activeBonusItem.Draw(gameTime, pActiveCamera);
            }
        }

        /// <summary>
        /// Every item of a given type draws this same MOODModel instance.
        /// </summary>
        MOODModel m_moodHealth;
        MOODModel m_moodRocket;
        MOODModel m_moodShield;
        BonusItem m_activeBonusItem;
        float m_fLastBonusSpawn;
        Random m_randomGen;
    }
}

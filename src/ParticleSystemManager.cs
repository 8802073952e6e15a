/*
 * Keeps emitter configs loaded from XML by name, plus a list of live emitters. Load fills the
 * configs. CreateEmitter looks a config up, creates its handler type by name, initializes it and
 * adds it to the list. Update drops emitters already marked dead and updates the rest, and Draw
 * draws whatever is in the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Remoting;
using System.Xml;
using Microsoft.Xna.Framework;

namespace SkyBurner
{
  //This class manages emitters and particle emitters
  public class ParticleSystemManager : BaseDrawableObject
  {
    //Emitter config
    SortedList<string, ParticleEmitterConfig> m_particleEmitterConfigs = new SortedList<string, ParticleEmitterConfig>();

    //Container
    Collection<ParticleEmitterBase> m_particleEmitterList = new Collection<ParticleEmitterBase>();

    #region Public functions

    public ParticleSystemManager(BaseGame game)
      : base(game)
    {
    }
    //Load particle types from XML
    public void Load(string pXMLEmittersConfigFile)
    {
        XmlDocument doc = new XmlDocument();
        try
        {
            // Each child of the root element is read as one emitter config; configs added before a
            // failure stay in the list.
            doc.Load(pXMLEmittersConfigFile);

            //Load all the particle emitters
            ParticleEmitterConfig emitterConfig;
            foreach (XmlNode emitterConfigNode in doc.DocumentElement)
            {
                emitterConfig = new ParticleEmitterConfig(emitterConfigNode);
                m_particleEmitterConfigs.Add(emitterConfig.Name, emitterConfig);
            }
        }
        catch(Exception e)
        {
            throw e;
        }
    }
      //Create a particle emitter
      public ParticleEmitterBase CreateEmitter(string pEmitterName)
      {
        // The indexer throws KeyNotFoundException for an unknown name.
        ParticleEmitterConfig config = m_particleEmitterConfigs[pEmitterName];

        //Get the type of the class handler for the particle emitter
        ObjectHandle objHandle = Activator.CreateInstance(null, config.ClassHandler);

        //Cast the object handle to a particle emitter
        ParticleEmitterBase pParticleEmitter = (ParticleEmitterBase)objHandle.Unwrap();
        pParticleEmitter.Initialize(m_Game, config);

        //Add it to the container
        m_particleEmitterList.Add(pParticleEmitter);
        return pParticleEmitter;
      }

    #endregion
    #region Public Virtual Functions
    //Update all the particle system
    public override void Update(GameTime gameTime, Camera pActiveCamera)
    {
      // i only advances past emitters that stay, because RemoveAt shifts the next one into slot i.
      // With [A dead, B], A is removed and B moves to slot 0, where it is updated, not skipped.
      int i=0;

      while (i < m_particleEmitterList.Count)
      {        
        // Dead is checked before Update, so an emitter that dies during its own update is still
        // drawn this frame and removed on the next Update.
        if (m_particleEmitterList[i].Dead)
        {
          m_particleEmitterList.RemoveAt(i);
        }
        else
        {
          m_particleEmitterList[i].Update(gameTime, pActiveCamera);
          i++;
        }
      }
      
      base.Update(gameTime, pActiveCamera);
    }

    public override void Draw(GameTime gameTime, Camera pActiveCamera)
    {
      //Draw all the particles
      foreach (ParticleEmitterBase pParticleEmitter in m_particleEmitterList)
      {
        pParticleEmitter.Draw(gameTime, pActiveCamera);
      }
      base.Draw(gameTime, pActiveCamera);
    }
    #endregion
    #region Construction/Destruction
    /// <summary>
    /// Added as given; the manager does not call Initialize on it.
    /// </summary>
    public void AddParticleEmitter(ParticleEmitterBase pParticleEmitter)
    {
      m_particleEmitterList.Add(pParticleEmitter);
    }

    public void CreateParticleEmitter(string pParticleClass, string pTexture, string pShader, Vector3 pPosition, float pParticleLife, float pSize, float pSpeed, float pEmitInterval, int pParticleMaxCount, float pLife)
    {
      ObjectHandle handle = Activator.CreateInstance("SkyBurner", pParticleClass);
      ParticleEmitterBase pParticleEmitter = (ParticleEmitterBase)handle.Unwrap();
    }
    #endregion
  }
}

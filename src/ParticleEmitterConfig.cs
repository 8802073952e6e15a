/*
 * Holds the settings for one kind of particle emitter, read once from an XML node through a
 * property bag in the constructor. Name is the key the manager files the config under, and
 * ClassHandler is the type name the manager instantiates. Those two and KillAfter cannot be
 * changed after construction; the other settings have setters.
 */
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SkyBurner
{
  public class ParticleEmitterConfig
  {
    //Declarations
    string m_emitterName;
    /// <summary>
    /// Type name of the emitter class that ParticleSystemManager.CreateEmitter creates for this
    /// config.
    /// </summary>
    string m_classHandler;
    float m_fParticleSize;
    float m_fParticleLife;
    float m_fParticleSpeed;
    string m_particleTextureName;
    float m_fParticleEmitInterval;
    int m_nMaxParticleCount;
    int m_nParticlePerFrame;
    bool m_bLoop;
    /// <summary>
    /// Read from the KillAfter element; exposed read-only.
    /// </summary>
    float m_fKillAfter;

    #region Properties
    public string Name
    {
      get { return m_emitterName; }
    }
    public string ClassHandler
    {
      get { return m_classHandler; }
    }
    public float ParticleSize
    {
      get { return m_fParticleSize; }
      set { m_fParticleSize = value; }
    }
    public float ParticleLife
    {
      get { return m_fParticleLife; }
      set { m_fParticleLife = value; }
    }
    public float ParticleSpeed
    {
      get { return m_fParticleSpeed; }
      set { m_fParticleSpeed = value; }
    }
    public string ParticleTextureName
    {
      get { return m_particleTextureName; }
      set { m_particleTextureName = value; }
    }
    public float ParticleEmitInterval
    {
      get { return m_fParticleEmitInterval; }
      set { m_fParticleEmitInterval = value; }
    }
    public int MaxParticleCount
    {
      get { return m_nMaxParticleCount; }
      set { m_nMaxParticleCount = value; }
    }
    public int ParticlePerFrame
    {
      get { return m_nParticlePerFrame; }
      set { m_nParticlePerFrame = value; }
    }
    public bool Loop
    {
      get { return m_bLoop; }
      set { m_bLoop = value; }
    }
    public float KillAfter
    {
      get { return m_fKillAfter; }
    }
    #endregion
    #region Public functions
    public ParticleEmitterConfig(XmlNode pXmlConfigNode)
    {
      // Each setting is looked up by element name with its value type, so these names are the ones
      // the XML must use.
      XMLPropertyBag propBag = new XMLPropertyBag(pXmlConfigNode);

      m_emitterName = propBag.GetValue<string>("Name", XMLPropertyBagValueType.vtString);
      m_classHandler = propBag.GetValue<string>("ClassHandler", XMLPropertyBagValueType.vtString);
      m_fParticleSize = propBag.GetValue<float>("Size", XMLPropertyBagValueType.vtFloat);
      m_fParticleLife = propBag.GetValue<float>("Life", XMLPropertyBagValueType.vtFloat);
      m_fParticleSpeed = propBag.GetValue<float>("Speed", XMLPropertyBagValueType.vtFloat);
      m_particleTextureName = propBag.GetValue<string>("Texture", XMLPropertyBagValueType.vtString);
      m_fParticleEmitInterval = propBag.GetValue<float>("EmitInterval", XMLPropertyBagValueType.vtFloat);
      m_nMaxParticleCount = propBag.GetValue<int>("MaxCount", XMLPropertyBagValueType.vtInteger);
      m_nParticlePerFrame = propBag.GetValue<int>("ParticlePerFrame", XMLPropertyBagValueType.vtInteger);
      // Loop is stored as an integer: 0 gives false, any other value gives true.
      m_bLoop = (propBag.GetValue<int>("Loop", XMLPropertyBagValueType.vtInteger) != 0);
      m_fKillAfter = propBag.GetValue<float>("KillAfter", XMLPropertyBagValueType.vtFloat);
    }
    #endregion
  }
}

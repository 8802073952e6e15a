/*
 * Builds CustomShader objects described by an XML file and looks them up by name. Load creates
 * each one by reflection from its ClassHandler type name, sets its name, has it load its effect
 * file and stores it. GetShader returns the first stored shader with a matching name.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Remoting;
using System.Xml;
using Microsoft.Xna.Framework;

namespace SkyBurner
{
    public class ShadersManager : BaseObject
    {
        protected Collection<CustomShader> m_shadersBag;

        public ShadersManager(BaseGame pGame) : base(pGame)
        {
            m_shadersBag = new Collection<CustomShader>();
        }


        public void Load(String pXMLShadersFile)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(pXMLShadersFile);            
            XmlNode root = doc.DocumentElement;

            foreach (XmlNode shaderNode in root.ChildNodes)
            {
                // read attributes
                String name         = shaderNode.Attributes["Name"].Value;
                String handler      = shaderNode.Attributes["ClassHandler"].Value;
                String effectFile   = shaderNode.Attributes["EffectFile"].Value;

                // create the class
                ObjectHandle h      = Activator.CreateInstance(null, handler);
                // With a null assembly name the type is looked up in the executing assembly by its
                // full name; the cast throws if the type does not derive from CustomShader.
                CustomShader shader = (CustomShader)h.Unwrap();
                shader.ShaderName   = name;

                // load effect
                shader.Load(m_Game, effectFile);

                // add to the manager
                m_shadersBag.Add(shader);
            }
        }


        /// <summary>
        /// Linear search, so with duplicate names the one loaded first wins; returns null when no
        /// name matches.
        /// </summary>
        public CustomShader GetShader(String pShaderName)
        {
            foreach(CustomShader shader in m_shadersBag)
            {
                if (shader.ShaderName == pShaderName) return shader;
            }
            return null;
        }

    }
}

/*
 * Turns the child nodes of one XML node into a name-keyed list of values, each parsed up front as
 * string, integer, float and 2-, 3- and 4-component vectors so the caller picks the type when
 * reading. GetValue<T> finds the first entry with the key, takes the representation chosen by the
 * value-type enum and casts it to T. A missing key throws, and a repeated name can hold several
 * entries, but lookup only reaches the first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Xna.Framework;
using System.Xml;

namespace SkyBurner
{
    public class XMLPropertyBag
    {
        /// <summary>
        /// Kept in document order; GetItem returns the first pair whose name matches.
        /// </summary>
        protected List<Pair<String, ItemVariant>> m_propertyBag = new List<Pair<String, ItemVariant>>();
        
        /// <summary>
        /// Every representation is computed once at construction; a text that does not parse as a
        /// given type leaves that one at zero or the zero vector.
        /// </summary>
        protected class ItemVariant
        {
            private int m_nInteger = 0;
            private float m_fFloat = 0.0f;
            private string m_sString = null;
            private Vector2 m_vVector2 = new Vector2();
            private Vector3 m_vVector3 = new Vector3();
            private Vector4 m_vVector4 = new Vector4();

            /// <summary>
            /// Values come back boxed, so T must match exactly: vtFloat returns a boxed float, and
            /// GetValue&lt;int&gt; with vtFloat throws InvalidCastException. Unknown enum values
            /// return null.
            /// </summary>
            public object GetValue(XMLPropertyBagValueType pValueType)
            {
                switch (pValueType)
                {
                    case XMLPropertyBagValueType.vtString :
                        return m_sString;
                    case XMLPropertyBagValueType.vtInteger :
                        return m_nInteger;
                    case XMLPropertyBagValueType.vtFloat :
                        return m_fFloat;
                    case XMLPropertyBagValueType.vtVector2 :
                        return m_vVector2;
                    case XMLPropertyBagValueType.vtVector3:
                        return m_vVector3;
                    case XMLPropertyBagValueType.vtVector4 :
                        return m_vVector4;
                    default :
                        return null;
                }
            }

            public ItemVariant(string pName, string pValue)
            {
                // setup all values so user can retrieve regardless of their type at recordset initialization

                // string
                m_sString = pValue;

                // integer
                try
                {
                    // "12" gives integer 12 and float 12; "0.5" fails here and leaves 0 while the
                    // float is 0.5; "1 2 3" leaves both at 0 and fills only the Vector3.
                    m_nInteger = Convert.ToInt32(m_sString);
                }
                catch
                {
                    m_nInteger = 0;
                }

                // float
                try
                {
                    m_fFloat = Convert.ToSingle(m_sString, CultureInfo.InvariantCulture);
                }
                catch
                {
                    m_fFloat = 0.0f;
                }


                // vector 2
                String[] recordVal = m_sString.Split(" ".ToCharArray());
                if (recordVal.Length == 2)
                {
                    m_vVector2.X = Convert.ToSingle(recordVal[0], CultureInfo.InvariantCulture);
                    m_vVector2.Y = Convert.ToSingle(recordVal[1], CultureInfo.InvariantCulture);
                }

                // vector 3
                recordVal = m_sString.Split(" ".ToCharArray());
                if (recordVal.Length == 3)
                {
                    m_vVector3.X = Convert.ToSingle(recordVal[0], CultureInfo.InvariantCulture);
                    m_vVector3.Y = Convert.ToSingle(recordVal[1], CultureInfo.InvariantCulture);
                    m_vVector3.Z = Convert.ToSingle(recordVal[2], CultureInfo.InvariantCulture);
                }

                // vector 4
                recordVal = m_sString.Split(" ".ToCharArray());
                if (recordVal.Length == 4)
                {
                    m_vVector4.X = Convert.ToSingle(recordVal[0], CultureInfo.InvariantCulture);
                    m_vVector4.Y = Convert.ToSingle(recordVal[1], CultureInfo.InvariantCulture);
                    m_vVector4.Z = Convert.ToSingle(recordVal[2], CultureInfo.InvariantCulture);
                    m_vVector4.W = Convert.ToSingle(recordVal[3], CultureInfo.InvariantCulture);
                }
            }
        };

        // why a list ? because it might exist several items call 'OneItem' !

        public XMLPropertyBag(XmlNode pXMLNode)
        {
            // Every child node is added, including comments under the name "#comment", and
            // InnerText joins the text of all descendants of a nested element.
            foreach (XmlNode n in pXMLNode.ChildNodes)
            {
                m_propertyBag.Add(new Pair<string, ItemVariant>(n.Name, new ItemVariant(n.Name, n.InnerText)));
            }
        }

        protected ItemVariant GetItem(string pKey)
        {
            foreach (Pair<string, ItemVariant> item in m_propertyBag)
                if (item.First == pKey) return item.Second;
           // Thrown when no entry has the key; the message names the key that was asked for.
           throw new Exception(String.Format("XMLPropertyBag cannot find item with key {0}",pKey));
        }

        /// <summary>
        /// The cast unboxes the stored value, so a T that does not match the chosen value type
        /// throws InvalidCastException.
        /// </summary>
        public T GetValue<T>(string pKey, XMLPropertyBagValueType pValueType)
        {
            return (T)GetItem(pKey).GetValue(pValueType);
        }
    }
}

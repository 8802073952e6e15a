/*
 * Keeps one process-wide ranked list of score/name pairs, reads and writes it as XML, and inserts
 * new results in rank order. Instance lazily creates the single table. Load appends entries from a
 * file whose root children each hold the score then the name as their first two child nodes, and
 * Save writes Hiscores/Entry/Score/Name elements. AddScore keeps the length fixed by dropping the
 * last entry, so the table should be loaded, sorted high to low, before AddScore, IsHiscore or
 * GetAt are used.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;

namespace SkyBurner
{
    /// <summary>
    /// Score and name are set once in the constructor and exposed read-only.
    /// </summary>
    public class HiscoreItem
    {
        private int     m_nScore;
        public int      Score
        {
            get { return m_nScore; }
        }
        private string  m_Name;
        public string   Name
        {
            get { return m_Name; }
        }

        public HiscoreItem(int pScore, string pName)
        {
            m_nScore    = pScore;
            m_Name      = pName;
        }
    }

    public class HiscoreTable
    {
        // singleton
        private static HiscoreTable m_HiscoreTableInstance;

        private Collection<HiscoreItem>     m_hiscoreTable = new Collection<HiscoreItem>();

        public int                          ItemCount
        {
            get { return m_hiscoreTable.Count; }
        }

        protected HiscoreTable()
        {
        }

        /// <summary>
        /// Creates the table on the first call and returns that same object afterwards.
        /// </summary>
        public static HiscoreTable Instance()
        {
            if (m_HiscoreTableInstance == null)
            {
                m_HiscoreTableInstance = new HiscoreTable();
            }
            return m_HiscoreTableInstance;
        }


        /// <summary>
        /// Entries are appended to whatever the table already holds, and the child nodes are read
        /// by position, so element order matters and their names do not; any parse or file error is
        /// rethrown to the caller.
        /// </summary>
        public void Load(string pHiscoreXMLFile)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load(pHiscoreXMLFile);
                XmlNode root = doc.DocumentElement;

                // each hiscore entry
                foreach(XmlNode hc in root.ChildNodes)
                {
                    // score
                    int     score   = Convert.ToInt32(hc.ChildNodes[0].InnerText);
                    string  name    = hc.ChildNodes[1].InnerText;

                    m_hiscoreTable.Add(new HiscoreItem(score, name));
                }
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes entries in current list order, replacing the whole file.
        /// </summary>
        public void Save(string pHiscoreXMLFile)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                // root
                XmlNode hiscores = doc.CreateNode(XmlNodeType.Element, "Hiscores", "");
                doc.AppendChild(hiscores);
                foreach (HiscoreItem hc in m_hiscoreTable)
                {
                    XmlNode entry   = doc.CreateNode(XmlNodeType.Element, "Entry", "");
                    XmlNode score   = doc.CreateNode(XmlNodeType.Element, "Score", "");
                    score.InnerText = Convert.ToString(hc.Score);
                    XmlNode name    = doc.CreateNode(XmlNodeType.Element, "Name", "");
                    name.InnerText  = hc.Name;

                    entry.AppendChild(score);
                    entry.AppendChild(name);

                    hiscores.AppendChild(entry);
                }
                doc.Save(pHiscoreXMLFile);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        public HiscoreItem GetAt(int pPosition)
        {
            return m_hiscoreTable[pPosition];
        }


        /// <summary>
        /// Inserts before the first entry the new score ties or beats, so a tie ranks above the
        /// older entry, then drops the last entry: [500, 300, 100] plus 300 becomes [500, 300,
        /// 300]. A score below every entry, or an empty table, adds nothing.
        /// </summary>
        public void AddScore(int pScore, string pName)
        {
            for (int i = 0; i < m_hiscoreTable.Count; ++i)
                if (pScore >= m_hiscoreTable[i].Score)
                {
                    m_hiscoreTable.Insert(i, new HiscoreItem(pScore, pName));
                    m_hiscoreTable.RemoveAt(m_hiscoreTable.Count - 1);
                    return;
                }
        }
        /// <summary>
        /// Compares against the last, lowest entry, with a tie counting; the table must hold at
        /// least one entry.
        /// </summary>
        public bool IsHiscore(int pScore)
        {
            return (pScore >= m_hiscoreTable[m_hiscoreTable.Count-1].Score);
        }
    }
}

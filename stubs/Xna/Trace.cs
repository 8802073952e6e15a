// Stand-in for Microsoft XNA Framework 1.0: the trace, in place of the screen and speakers. Sprites,
// texts and cues of a frame are collected as records, and after each frame the records are printed
// on standard output when they differ from the previous frame's.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Records of the current frame, from the end of the previous frame (or the start of Run).
    /// </summary>
    internal static class Trace
    {
        private static List<string> m_records = new List<string>();
        private static List<string> m_previousRecords = new List<string>();

        /// <summary>
        /// Forgets all records: called when Run starts.
        /// </summary>
        public static void Reset()
        {
            m_records = new List<string>();
            m_previousRecords = new List<string>();
        }

        public static void Add(string pRecord)
        {
            m_records.Add(pRecord);
        }

        /// <summary>
        /// Prints "frame N" and the frame's records when they differ from the previous frame's,
        /// then starts collecting the next frame.
        /// </summary>
        public static void EndFrame(int pFrame)
        {
            bool bSame = m_records.Count == m_previousRecords.Count;
            for (int i = 0; bSame && i < m_records.Count; i++)
                bSame = m_records[i] == m_previousRecords[i];

            if (bSame == false)
            {
                System.Console.Out.WriteLine("frame " + pFrame);
                foreach (string record in m_records)
                    System.Console.Out.WriteLine(record);
            }

            m_previousRecords = m_records;
            m_records = new List<string>();
        }
    }
}

namespace SkyBurner
{
    /// <summary>
    /// Game state of the level being flown: score, hiscore, energy, shield and rockets. Reset
    /// starts a new level; the world, the HUD, the fighter, the bonuses and the enemies share it.
    /// </summary>
    public static class SkyBurnerGlobal
    {
        private static int m_nScore;
        private static int m_nHiScore;
        private static int m_nEnergy;
        private static int m_nShield;
        private static int m_nRockets;

        public static int Score
        {
            get { return m_nScore; }
        }

        public static int HiScore
        {
            get { return m_nHiScore; }
            set { m_nHiScore = value; }
        }

        public static int Energy
        {
            get { return m_nEnergy; }
        }

        public static int Shield
        {
            get { return m_nShield; }
        }

        public static int Rockets
        {
            get { return m_nRockets; }
        }

        public static void Reset()
        {
            m_nScore = 0;
            m_nEnergy = 100;
            m_nShield = 0;
            m_nRockets = 3;
        }

        /// <summary>
        /// The hiscore follows the score once the score passes it.
        /// </summary>
        public static void AddScore(int nPoints)
        {
            m_nScore += nPoints;
            if (m_nScore > m_nHiScore)
                m_nHiScore = m_nScore;
        }

        public static void IncrementEnergy(int nAmount)
        {
            m_nEnergy = System.Math.Min(m_nEnergy + nAmount, 100);
        }

        public static void IncrementShield(int nAmount)
        {
            m_nShield = System.Math.Min(m_nShield + nAmount, 100);
        }

        public static void IncrementRocket()
        {
            m_nRockets++;
        }

        /// <summary>
        /// Spends one rocket; false when none is left.
        /// </summary>
        public static bool UseRocket()
        {
            if (m_nRockets <= 0)
                return false;

            m_nRockets--;
            return true;
        }

        /// <summary>
        /// The shield takes the damage first and the energy the rest, down to 0.
        /// </summary>
        public static void TakeDamage(int nDamage)
        {
            int nShieldDamage = System.Math.Min(m_nShield, nDamage);
            m_nShield -= nShieldDamage;
            m_nEnergy = System.Math.Max(m_nEnergy - (nDamage - nShieldDamage), 0);
        }
    }
}

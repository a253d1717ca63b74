using System;

namespace ObnoRio
{
    /// <summary>
    /// Item for ParamOptimizer: a candidate parameter set that can be copied, scored (lower is
    /// better) and randomly changed.
    /// </summary>
    abstract class ParamOptimizeItem
    {
        /// <summary>
        /// Kopie des Objekts
        /// </summary>
        /// <returns></returns>
        public abstract ParamOptimizeItem Clone();

        /// <summary>
        /// Bewertungsfunktion, je kleiner desto besser
        /// </summary>
        /// <returns></returns>
        public abstract double Evaluate();

        /// <summary>
        /// Objekt modifizieren, Parameter zufällig ändern. Der übergebene Parameter
        /// gibt an, wie stark die Änderung ausfallen soll, die Standardabweichung
        /// entspricht dem Verhältnis zur Startsstandardabweichung
        /// </summary>
        /// <param name="sigma"></param>
        public abstract void Modify(double sigma);

        /// <summary>
        /// One shared generator seeded from the clock, so items created in quick succession do not
        /// repeat the same sequence.
        /// </summary>
        private static Random m_Random = new Random((int)(DateTime.Now.Ticks));

        /// <summary>
        /// Zufallsvariable mit einer Standardabweichung von sigma verändern
        /// </summary>
        /// <param name="sigma"></param>
        /// <returns></returns>
        protected static double Randomize(double sigma)
        {
            // Sum of five uniform values in [-0.5, 0.5] gives a roughly bell-shaped value in
            // [-2.5, 2.5]; scaling by 0.2 narrows it to [-0.5, 0.5] before multiplying by sigma.
            double val = 0.0;
            for (int i = 0; i < 5; i++)
                val += m_Random.NextDouble() - 0.5;
            val *= 0.2;
            val *= sigma;
            return val;
        }

        /// <summary>
        /// Konstruktor
        /// </summary>
        protected ParamOptimizeItem()
        {
        }
    }
}

/*
 * Combines several spectra into one whose value at each position is the product of the members'
 * values, so a source times an observer function can be integrated as a single spectrum. Members
 * are evaluated through Value, so each member's own wavelength shift adds to the chain's.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Linq;
using System;

namespace ObnoRio
{
    [ClassInterface(ClassInterfaceType.AutoDual)]

    public class ChainOfSpectren : Spectrum
    {
        public ChainOfSpectren()
        {
            m_Spectren = new List<Spectrum>();
        }

        /// <summary>
        /// Spektrum zur Kette hinzufügen
        /// </summary>
        /// <param name="sp">Spektrum</param>
        public void AddSpectrum(Spectrum sp)
        {
            m_Spectren.Add(sp);
        }


        protected override double OriginalValue(double pos)
        {
            // An empty chain starts and stays at 1.0, the neutral factor.
            double value = 1.0;
            for (int i = 0; i < m_Spectren.Count(); i++)
                value *= m_Spectren[i].Value(pos);

            return value;
        }

        public override string Name()
        {
            int n = m_Spectren.Count();
            string res = "";
            for (int i = 0; i < n; i++)
            {
                res += m_Spectren[i].Name();
                if (i < (n - 1))
                    res += "/";
            }
            return res;
        }

        /// <summary>
        /// Spektren des Kettenspektrums
        /// </summary>
        private List<Spectrum> m_Spectren;
    }
}

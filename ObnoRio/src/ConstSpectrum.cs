/*
 * A spectrum with the same value at every position, 0.0 unless set by the constructor or SetValue.
 * A wavelength shift has no effect on it.
 */
using System.Runtime.InteropServices;

namespace ObnoRio
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ConstSpectrum : Spectrum
    {
        public ConstSpectrum()
        {
            m_dValue = 0.0;
        }

        public ConstSpectrum(double val)
        {
            m_dValue = val;
        }

        /// <summary>
        /// Wert des konstante Spektrums ändern
        /// </summary>
        /// <param name="val">Wert</param>
        public void SetValue(double val)
        {
            m_dValue = val;
        }

        /// <summary>
        /// Spektrum auswerten
        /// </summary>
        /// <param name="pos">Stelle</param>
        /// <returns></returns>
        protected override double OriginalValue(double pos)
        {
            // pos is ignored, so a ConstSpectrum(1.0) in a chain leaves the product of the other
            // members unchanged.
            return m_dValue;
        }

        public override string Name()
        {
            return "ConstSpectrum, Value: " + m_dValue.ToString();
        }
        private double m_dValue;
    }
}

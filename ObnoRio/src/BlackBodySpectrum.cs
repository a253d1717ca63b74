/*
 * Models a black body whose value at a wavelength has the shape of Planck's law for a settable
 * temperature. The leading radiation constant is left out, so values are relative. The temperature
 * defaults to 2856, and Spectrum.Value applies any wavelength shift before OriginalValue runs.
 */
using System;
using System.Runtime.InteropServices;

namespace ObnoRio
{
    [ClassInterface(ClassInterfaceType.AutoDual)]

    public class BlackBodySpectrum : Spectrum
    {
        public BlackBodySpectrum()
        {
            m_dTemperature = 2856.0;
        }

        public BlackBodySpectrum(double temperature)
        {
            m_dTemperature = temperature;
        }

        /// <summary>
        /// Temperatur des schwarzen Strahler ändern
        /// </summary>
        /// <param name="temperature">Temperatur in °K</param>
        public void SetTemperature(double temperature)
        {
            m_dTemperature = temperature;
        }

        /// <summary>
        /// Spektrum auswerten
        /// </summary>
        /// <param name="pos">Stelle</param>
        /// <returns></returns>
        protected override double OriginalValue(double pos)
        {
            // Positions arrive in nanometres and are converted to metres, so 550 becomes 5.5e-7
            // before the fifth power and the exponent are taken.
            pos *= 1e-9;
            double pos5 = pos * pos * pos * pos * pos;
            double f = Math.Exp(1.4388e-2 / (pos * m_dTemperature)) - 1.0;
            return 1.0 / (pos5 * f);
        }

        public override string Name()
        {
            return "BlackBody (" + m_dTemperature.ToString() + "°K)";
        }
        private double m_dTemperature;
    }
}

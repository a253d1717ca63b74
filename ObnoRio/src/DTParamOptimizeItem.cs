namespace ObnoRio
{
    class DTParamOptimizeItem : ParamOptimizeItem
    {
        /// <summary>
        /// Normalises the measured spectrum so its value at 560 nm becomes 1. A value of zero or
        /// below at 560 nm throws, since it cannot be scaled.
        /// </summary>
        public DTParamOptimizeItem(BlackBodySpectrum _BBSpectrum, Spectrum _Spectrum, double _dTemp)
        {
            this.m_BBSpectrum = _BBSpectrum;
            this.m_Spectrum = _Spectrum;
            this.m_dTemp = _dTemp;

            this.m_dSpecFactor = this.m_Spectrum.Value( 560.0 );
            if( this.m_dSpecFactor <= 0.0 ) throw new ErrException( ErrCode.SpectrumIsEqualOrLessNull, "" );
            this.m_dSpecFactor = 1.0 / this.m_dSpecFactor;
        }

        /// <summary>
        /// Takes the precomputed factor so Clone neither re-reads the spectrum nor throws.
        /// </summary>
        public DTParamOptimizeItem(BlackBodySpectrum _BBSpectrum, Spectrum _Spectrum, double _dTemp, double _dSpecFactor)
        {
            this.m_BBSpectrum = _BBSpectrum;
            this.m_Spectrum = _Spectrum;
            this.m_dTemp = _dTemp;
            this.m_dSpecFactor = _dSpecFactor;
	  }

        public override ParamOptimizeItem Clone()
        {
            // The spectrum objects are shared, not copied. Only temperature and factor are per
            // item.
            return new DTParamOptimizeItem( m_BBSpectrum, m_Spectrum, m_dTemp, m_dSpecFactor );
        }

        public override double Evaluate()
        {
            // unter der einfachen Annahme, dass die Spektren bei ihrem Wert bei 560 nm
            // gleich sein sollen, wird der Faktor für das BB-Spektrum bestimmt

            double res, ds, distsum;

            // The black-body spectrum may be shared between clones, so its temperature is set
            // again before every evaluation.
            this.m_BBSpectrum.SetTemperature( this.m_dTemp );
            // The black body is also normalised to 1 at 560 nm. The ratio below then compares only
            // the shapes.
            double bbFactor = 1.0 / this.m_BBSpectrum.Value( 560.0 );  // Faktor zur Normierung des BB-Spektrums

            distsum = 0.0;
            // The samples are 400, 410, …, 750 nm, which makes 36 points. The divisor of 36
            // depends on this.
            for( double wavelength = 400.0; wavelength < 755.0; wavelength += 10.0 )
            {
                // Lampen-Spektrum und BB-Spektrum sind bei 560 nm 1.0
                res = 1.0 - this.m_dSpecFactor * this.m_Spectrum.Value( wavelength ) / ( bbFactor * this.m_BBSpectrum.Value( wavelength ) );

                // quadriere den Abstand
                ds = res * res;

                // addiere die Quadrate
                distsum += ds;
            }

            // durch die Anzahl der Stützstellen dividieren
            return distsum / 36.0;
        }

        public override void Modify(double sigma)
        {
            // The step is relative: the temperature is multiplied by (1 + random). A temperature
            // of 0 therefore never moves.
            this.m_dTemp += this.m_dTemp * ParamOptimizeItem.Randomize( sigma );
        }

        public double Temperature()
        {
            return this.m_dTemp;
        }

        private BlackBodySpectrum m_BBSpectrum;
        private Spectrum m_Spectrum;
        private double m_dTemp;
        private double m_dSpecFactor;
    }
}

using System.Runtime.InteropServices;

namespace ObnoRio
{
	/// <summary>
	/// Klasse enthält die Beschreibung einer CIE-Kennlinie (X, Y, Z) als Spektrum.
	/// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]

	public class XSpectrum : ProtectedChartSpectrum
	{
		/// <summary>
		/// Konstruktor, der ein Spektrum mit CIE-Kennlinie für den 2.Grad-Normalbeobachter erzeugt.
		/// </summary>

		public XSpectrum() : base()
		{
            // The default observer is CIE 1931 2°.
            this.Init( ObserverType.CIE1931_2deg );
        }

        /// <summary>
        /// Konstruktor, der ein Spektrum mit CIE-Kennlinie für den angegebenen Normalbeobachter erzeugt.
        /// </summary>

        public XSpectrum(ObserverType observer)
            : base()
        {
            this.Init( observer );
        }

        /// <summary>
        /// Festlegen des Normalbeobachters, welcher der Kennlinie zugrunde liegt.
        /// </summary>
        /// <param name="observer">(uns.) Nr. des Normalbeobachters (2).(10)</param>
        
        public void SetObserver( ObserverType observer )
        {
            this.Init( observer );
        }

        /// <summary>
        /// Initialisierung des Spektrums mit den Daten der CIE-Kennlinien für X.
        /// </summary>
        /// <param name="observer">(uns.) Nr. des Normalbeobachters (2).(10)</param>
        /// <returns>keiner</returns>
        
        private void Init( ObserverType observer )
        {
            string name = "X-Spectrum (" + Intern.ObserverName(observer) + ")";
            // The X spectrum uses column 0 of the observer table. Start and step come from the
            // same observer, so the samples line up with their wavelengths.
            this.InitByDoubleVector( Intern.XYZArray( 0, observer ), Intern.XYZArrayStart( observer ), Intern.XYZArrayStep( observer ), name );
            // Cubic interpolation is set after every InitByDoubleVector, so a change of observer
            // keeps the same interpolation.
            this.SetInterpolation((int)interExtraModes.Cubic);
        }
	}

	/// <summary>
	/// Klasse enthält die Beschreibung einer CIE-Kennlinie (X, Y, Z) als Spektrum.
	/// </summary>

    [ClassInterface(ClassInterfaceType.AutoDual)]

    public class YSpectrum : ProtectedChartSpectrum
	{
        /// <summary>
        /// Konstruktor, der ein Spektrum mit CIE-Kennlinie für den 2.Grad-Normalbeobachter erzeugt.
        /// </summary>

		public YSpectrum() : base()
		{
            this.Init( ObserverType.CIE1931_2deg );
        }

        /// <summary>
        /// Konstruktor, der ein Spektrum mit CIE-Kennlinie für den angegebenen Normalbeobachter erzeugt.
        /// </summary>

        public YSpectrum(ObserverType observer)
            : base()
        {
            this.Init( observer );
        }

        /// <summary>
        /// Festlegen des Normalbeobachters, welcher der Kennlinie zugrunde liegt.
        /// </summary>
        /// <param name="observer">(uns.) Nr. des Normalbeobachters (2).(10)</param>
        
        public void SetObserver( ObserverType observer )
        {
            this.Init( observer );
        }

        /// <summary>
        /// Initialisierung des Spektrums mit den Daten der CIE-Kennlinie für Y.
        /// </summary>
        /// <param name="observer">(uns.) Nr. des Normalbeobachters (2).(10)</param>
        /// <returns>keiner</returns>

        private void Init( ObserverType observer )
        {
            string name = "Y-Spectrum (" + Intern.ObserverName(observer) + ")";
            // The Y spectrum uses column 1 of the observer table.
            this.InitByDoubleVector( Intern.XYZArray( 1, observer ), Intern.XYZArrayStart( observer ), Intern.XYZArrayStep( observer ), name );
            this.SetInterpolation((int)interExtraModes.Cubic);
        }
	}

	/// <summary>
	/// Klasse enthält die Beschreibung einer CIE-Kennlinie (X, Y, Z) als Spektrum.
	/// </summary>

    [ClassInterface(ClassInterfaceType.AutoDual)]

	public class ZSpectrum : ProtectedChartSpectrum
    {
        /// <summary>
        /// Konstruktor, der ein Spektrum mit CIE-Kennlinie für den 2.Grad-Normalbeobachter erzeugt.
        /// </summary>

        public ZSpectrum() : base()
		{
            this.Init( ObserverType.CIE1931_2deg );
        }

        /// <summary>
        /// Konstruktor, der ein Spektrum mit CIE-Kennlinie für den angegebenen Normalbeobachter erzeugt.
        /// </summary>

        public ZSpectrum(ObserverType observer)
            : base()
        {
            this.Init( observer );
        }

        /// <summary>
        /// Festlegen des Normalbeobachters, welcher der Kennlinie zugrunde liegt.
        /// </summary>
        /// <param name="observer">(uns.) Nr. des Normalbeobachters (2).(10)</param>
        
        public void SetObserver( ObserverType observer )
        {
            this.Init( observer );
        }

        /// <summary>
        /// Initialisierung des Spektrums mit den Daten der CIE-Kennlinien für Z.
        /// </summary>
        /// <param name="observer">(uns.) Nr. des Normalbeobachters (2).(10)</param>
        /// <returns>keiner</returns>
        
        private void Init( ObserverType observer )
        {
            string name = "Z-Spectrum (" + Intern.ObserverName( observer ) + ")";
            // The Z spectrum uses column 2 of the observer table.
            this.InitByDoubleVector( Intern.XYZArray( 2, observer ), Intern.XYZArrayStart( observer ), Intern.XYZArrayStep( observer ), name );
            this.SetInterpolation((int)interExtraModes.Cubic);
        }
	}

    /// <summary>
    /// X1-Kennlinienspektrum
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]

    public class X1Spectrum : ProtectedChartSpectrum
    {
        /// <summary>
        /// Konstruktor, der ein Spektrum mit CIE-Kennlinie für den 2.Grad-Normalbeobachter erzeugt.
        /// </summary>

        public X1Spectrum()
            : base()
        {
            this.Init( ObserverType.CIE1931_2deg );
        }

        /// <summary>
        /// Konstruktor, der ein Spektrum mit CIE-Kennlinie für den angegebenen Normalbeobachter erzeugt.
        /// </summary>

        public X1Spectrum( ObserverType observer )
            : base()
        {
            this.Init( observer );
        }

        /// <summary>
        /// Rebuilds the whole curve for the new observer.
        /// </summary>
        public void SetObserver( ObserverType observer )
        {
            this.Init( observer );
        }

        /// <summary>
        /// Splits the X curve at its smallest value between 480 and 530 nm. This spectrum keeps
        /// only the samples below that index.
        /// </summary>
        private void Init( ObserverType observer )
        {
            string name = "X1-Spectrum (blaue Bereich) (" + Intern.ObserverName( observer ) + ")";
            double[] original = Intern.XYZArray( 0, observer );
            double[] newarray = new double[original.Length];

            // im Intervall 480 .. 530 nm minimum bestimmen
            int istart = (480 - (int)Intern.XYZArrayStart( observer )) / (int)Intern.XYZArrayStep( observer );
            int iend = (530 - (int)Intern.XYZArrayStart( observer )) / (int)Intern.XYZArrayStep( observer );
            double dmin = original[istart];
            int imin = istart;
            for( int i = istart + 1; i <= iend; ++i )
            {
                // The strict comparison keeps the first index on ties.
                if( dmin > original[i] )
                {
                    dmin = original[i];
                    imin = i;
                }
            }

            // Im übrigen Bereich 0 einsetzen
            for( int i = 0; i < original.Length; ++i )
            {
                // The sample at imin itself goes to the X2 spectrum. That way X1 plus X2 gives
                // back the original curve exactly, with no sample counted twice.
                if( i < imin )
                    newarray[i] = original[i];
                else
                    newarray[i] = 0.0;
            }

            this.InitByDoubleVector( newarray, Intern.XYZArrayStart( observer ), Intern.XYZArrayStep( observer ), name );
            this.SetInterpolation((int)interExtraModes.Cubic);
        }
    }

    /// <summary>
    /// X2-Kennlinienspektrum
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]

    public class X2Spectrum : ProtectedChartSpectrum
    {
        /// <summary>
        /// Konstruktor, der ein Spektrum mit CIE-Kennlinie für den 2.Grad-Normalbeobachter erzeugt.
        /// </summary>

        public X2Spectrum()
            : base()
        {
            this.Init( ObserverType.CIE1931_2deg );
        }

        /// <summary>
        /// Konstruktor, der ein Spektrum mit CIE-Kennlinie für den angegebenen Normalbeobachter erzeugt.
        /// </summary>

        public X2Spectrum( ObserverType observer )
            : base()
        {
            this.Init( observer );
        }

        public void SetObserver( ObserverType observer )
        {
            this.Init( observer );
        }

        /// <summary>
        /// This is the counterpart of X1: the same split index, but it keeps imin and everything
        /// above it.
        /// </summary>
        private void Init( ObserverType observer )
        {
            string name = "X2-Spectrum (rote Bereich) (" + Intern.ObserverName( observer ) + ")";
            double[] original = Intern.XYZArray( 0, observer );
            double[] newarray = new double[original.Length];

            // im Intervall 480 .. 530 nm minimum bestimmen
            int istart = (480 - (int)Intern.XYZArrayStart( observer )) / (int)Intern.XYZArrayStep( observer );
            int iend = (530 - (int)Intern.XYZArrayStart( observer )) / (int)Intern.XYZArrayStep( observer );
            double dmin = original[istart];
            int imin = istart;
            for( int i = istart + 1; i <= iend; ++i )
            {
                if( dmin > original[i] )
                {
                    dmin = original[i];
                    imin = i;
                }
            }

            // Im übrigen Bereich 0 einsetzen
            for( int i = 0; i < original.Length; ++i )
            {
                // This mirrors the X1 rule, so each sample lands in exactly one of the two
                // spectra.
                if( i < imin )
                    newarray[i] = 0.0;
                else
                    newarray[i] = original[i];
            }

            this.InitByDoubleVector( newarray, Intern.XYZArrayStart( observer ), Intern.XYZArrayStep( observer ), name );
            this.SetInterpolation((int)interExtraModes.Cubic);
        }
    }
}

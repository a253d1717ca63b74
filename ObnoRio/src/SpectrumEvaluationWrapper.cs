/*
 * Wraps the evaluation of one spectrum behind methods that report failures as integer ErrCode
 * values instead of exceptions. Each method clears the last error text and does its work. It
 * returns an ErrException's own code, or SystemError for any other exception, and keeps the
 * exception's ToString text for LastErrorString. Observer and reference color are configured
 * first, defaulting to the 1931 2-degree observer and Standard Illuminant A. ProcessSpectrum then
 * stores the spectrum with its XYZ and integral. The Get... methods derive further values from
 * that stored state through one shared ColorConversion.
 */
using System;
using System.Runtime.InteropServices;

namespace ObnoRio
{
    /// <summary>
    /// Evaluates a single spectrum and returns its color values together with error codes ...
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class SpectrumEvaluationWrapper
    {
        /// <summary>
        /// Observer used by ProcessSpectrum for XYZ and by the locus check in SetRefColorByValue.
        /// SetObserverByIndex also passes it on to m_ColorConv.
        /// </summary>
        ObserverType        m_ObserverType;
        /// <summary>
        /// Reference color in XYZ, mirrored into m_ColorConv whenever it changes. GetRefColorDUV
        /// reads these fields directly.
        /// </summary>
        double              m_RefCol_X;
        double              m_RefCol_Y;
        double              m_RefCol_Z;
        /// <summary>
        /// Text of the exception caught by the latest call. It is empty after a successful call,
        /// because every method resets it on entry.
        /// </summary>
        string              m_LastErrStr;

        /// <summary>
        /// Null until a ProcessSpectrum call gets past building its ChartSpectrum. Before that,
        /// GetRi and GetRa hit a NullReferenceException and return SystemError.
        /// </summary>
        Spectrum            m_Spectrum;
        ColorConversion     m_ColorConv;

        /// <summary>
        /// These three start at 0, so Get... calls before ProcessSpectrum convert XYZ (0, 0, 0).
        /// </summary>
        double              m_X;                // X value of the given spectrum
        double              m_Y;                // Y value of the given spectrum
        double              m_Z;                // Z value of the given spectrum
        double              m_IntegralValue;    // Integral value of the given spectrum
        
        /// <summary>
        /// Illuminant A's XYZ becomes the initial reference color, so the converter has a reference
        /// even if no SetRefColor method is ever called.
        /// </summary>
        public      SpectrumEvaluationWrapper()
	    {
            m_ObserverType          = ObserverType.CIE1931_2deg;

            StandardIlluminant a    = new StandardIlluminant(StandardIlluminantType.StandardIlluminant_A);

            a.XYZ                   (out m_RefCol_X, out m_RefCol_Y, out m_RefCol_Z);

            m_LastErrStr            = "";

            m_ColorConv             = new ColorConversion();

            m_ColorConv.SetObserver (m_ObserverType);
            m_ColorConv.SetRefColor_XYZ(m_RefCol_X, m_RefCol_Y, m_RefCol_Z);
        }

        /// <summary>
        /// Accepts a raw return value of this class. Integers matching no listed ErrCode give
        /// "Unknown Error".
        /// </summary>
        public  string   ErrCodeToString    (int errval)
        {
            return ErrException.ErrCodeToString((ErrCode)errval);
        }

        public string       LastErrorString()
        {
            return m_LastErrStr;
        }

        /// <summary>
        /// idx is resolved by Observer.TypeByIndex. XYZ already stored by ProcessSpectrum is not
        /// recomputed, so call this before ProcessSpectrum for the new observer to apply to that
        /// spectrum.
        /// </summary>
        public int          SetObserverByIndex(  int        idx)
        {
            this.m_LastErrStr   = "";

            try
            {
                m_ObserverType  = Observer.TypeByIndex(idx);
                m_ColorConv.SetObserver(this.m_ObserverType);
            }
            catch (ErrException ae)
            {
                // An exception's ToString includes its Message, and for ErrException that carries
                // the stack frames from BuildString, so the stored text shows where the failure
                // arose.
                m_LastErrStr    = ae.ToString();

                return (int)ae.GetErrcode();
            }
            catch (Exception e)
            {
                m_LastErrStr    = e.ToString();

                // Any exception not thrown as ErrException, such as an index or null-reference
                // failure, is folded into SystemError.
                return (int)ObnoRio.ErrCode.SystemError;
            }

            return (int)ErrCode.Ok;
        }

        /// <summary>
        /// Unlike SetRefColorByValue, no chromaticity check is made. The illuminant's XYZ is
        /// written straight into the fields and then handed to the converter.
        /// </summary>
        public int          SetRefColorByIndex(   int   idx)
        {
            this.m_LastErrStr   = "";
            
            try
            {
                StandardIlluminant si   = new StandardIlluminant(StandardIlluminant.TypeByIndex(idx));

                si.XYZ                  (out this.m_RefCol_X, out this.m_RefCol_Y, out this.m_RefCol_Z);
                m_ColorConv.SetRefColor_XYZ(m_RefCol_X, m_RefCol_Y, m_RefCol_Z);
            }
            catch (ErrException ae)
            {
                m_LastErrStr    = ae.ToString();

                return (int)ae.GetErrcode();
            }
            catch (Exception e)
            {
                m_LastErrStr    = e.ToString();

                return (int)ObnoRio.ErrCode.SystemError;
            }

            return (int)ErrCode.Ok;
        }

        public int          SetRefColorByValue( double X, double Y, double Z)     // same as above or use a normal Spectrum 
        {
            this.m_LastErrStr   = "";

            try 
            {
                // Horseshoe keeps a static cache per observer type, so repeated calls reuse the
                // spectrum-locus data instead of rebuilding it.
                Horseshoe hs    = new Horseshoe(this.m_ObserverType);

                // Chromaticity is x = X/(X+Y+Z) and y = Y/(X+Y+Z). For example, X = Y = Z = 1
                // gives (1/3, 1/3), which is then tested against the locus. A sum of 0 yields NaN
                // coordinates, which fail the first side test in Horseshoe and so end as
                // IllegalRefColor.
                if (!hs.IsInside(X/(X+Y+Z), Y/(X+Y+Z)))
                    throw new ErrException(ErrCode.IllegalRefColor, "");

                // The fields change only after the check passes, so a rejected color leaves the
                // previous reference in place.
                m_RefCol_X      = X;
                m_RefCol_Y      = Y;
                m_RefCol_Z      = Z;

               this.m_ColorConv.SetRefColor_XYZ(m_RefCol_X, m_RefCol_Y, m_RefCol_Z);
            }
            catch (ErrException ae)
            {
                m_LastErrStr    = ae.ToString();

                return (int)ae.GetErrcode();
            }
            catch (Exception e)
            {
                m_LastErrStr    = e.ToString();

                return (int)ObnoRio.ErrCode.SystemError;
            }

            return (int)ErrCode.Ok;       
        }

        public int          ProcessSpectrum(    double[]    Values,         // length must be equal to WaveLengths length ...
                                                                    // if you are using ColorArgyll minimum 380 nm to 730 nm with a 10 nm sparation and 36 values
                                                double[]    WaveLengths)    // length must be equal to Values length
        {
            this.m_LastErrStr   = "";

            try 
            {
                // Errors raised while building the spectrum from the two arrays come back as that
                // ErrException's code.
                ChartSpectrum cs    = new ChartSpectrum();

                cs.InitByDoubleVectorAndWaveLengths(Values,                 // and the wavelength in nm
                                            WaveLengths,
                                            "SpectrumEvaluationWrapper");
                
                // Linear interpolation is set before XYZ and Integral are evaluated.
                cs.SetInterpolation((int)interExtraModes.Linear);     // notwendig, sonst kann es uU zu krummen Werten am Start des Spektrums kommen

                // The spectrum is stored before XYZ and Integral run. If either throws, GetRi and
                // GetRa already use the new spectrum while the XYZ and integral fields may still
                // hold earlier values.
                this.m_Spectrum     = cs;

                m_Spectrum.XYZ      ( this.m_ObserverType,  
                                      out this.m_X, 
                                      out this.m_Y, 
                                      out this.m_Z);

                // Integral of the same spectrum, returned unchanged by GetRadiantFlux.
                m_IntegralValue     = cs.Integral();
            }
            catch (ErrException ae)
            {
                m_LastErrStr    = ae.ToString();

                return (int)ae.GetErrcode();
            }
            catch (Exception e)
            {
                m_LastErrStr    = e.ToString();

                return (int)ObnoRio.ErrCode.SystemError;
            }

            return (int)ErrCode.Ok;  
        }

        /// <summary>
        /// Returns the stored values with no conversion, so it always reports Ok, with zeros before
        /// any ProcessSpectrum.
        /// </summary>
        public int          GetXYZ      (out double X, out double Y, out double Z)
        {
            this.m_LastErrStr   = "";

            X                   = m_X;
            Y                   = m_Y;
            Z                   = m_Z;

            return (int)ErrCode.Ok;
        
        }

        public int          GetRGB      (out double R, out double G, out double B)
        {
            this.m_LastErrStr   = "";

            // Outputs are zeroed first, so they hold 0 if the conversion throws before writing
            // them.
            R = G = B           = 0.0;

            try 
            {
                m_ColorConv.XYZ_RGB  (m_X, m_Y, m_Z, 
                                      out R, 
                                      out G, 
                                      out B);
            }
            catch (ErrException ae)
            {
                m_LastErrStr    = ae.ToString();

                return (int)ae.GetErrcode();
            }
            catch (Exception e)
            {
                m_LastErrStr    = e.ToString();

                return (int)ObnoRio.ErrCode.SystemError;
            }
            
            return (int)ErrCode.Ok;
        
        }

        public int          GetkXkY     (out double kX, out double kY)
        {
            this.m_LastErrStr   = "";

            kX = kY             = 0.0;

            try 
            {
                // The stored XYZ passes through the shared converter. GetRGB, GetkXkY, GetkU_kV_,
                // GetWS and GetCCTDUV differ only in which conversion they call.
                this.m_ColorConv.XYZ_xy  (m_X, m_Y, m_Z, 
                                          out kX, 
                                          out kY);
            }
            catch (ErrException ae)
            {
                m_LastErrStr    = ae.ToString();

                return (int)ae.GetErrcode();
            }
            catch (Exception e)
            {
                m_LastErrStr    = e.ToString();

                return (int)ObnoRio.ErrCode.SystemError;
            }
            
            return (int)ErrCode.Ok;        
        }

        public int          GetkU_kV_   (out double kU_, out double kV_)
        {
            this.m_LastErrStr   = "";

            kU_ = kV_           = 0;

            try 
            {
                this.m_ColorConv.XYZ_u_v_    (m_X, m_Y, m_Z, 
                                              out kU_, 
                                              out kV_);
            }
            catch (ErrException ae)
            {
                m_LastErrStr    = ae.ToString();

                return (int)ae.GetErrcode();
            }
            catch (Exception e)
            {
                m_LastErrStr    = e.ToString();

                return (int)ObnoRio.ErrCode.SystemError;
            }
            
            return (int)ErrCode.Ok;
        }


        public int          GetWS           (out double W, out double S)
        {
            this.m_LastErrStr   = "";

            W = S               = 0;

            try 
            {

                this.m_ColorConv.XYZ_WS      (m_X, m_Y, m_Z, 
                                              out W, 
                                              out S);
            }
            catch (ErrException ae)
            {
                m_LastErrStr    = ae.ToString();

                return (int)ae.GetErrcode();
            }
            catch (Exception e)
            {
                m_LastErrStr    = e.ToString();

                return (int)ObnoRio.ErrCode.SystemError;
            }

            return (int)ErrCode.Ok;        
        }

        public int          GetCCTDUV     (out double CCT, out double DUV)
        {
            this.m_LastErrStr   = "";

            CCT = DUV           = 0;
            
            try 
            {
                m_ColorConv.XYZ_CCTDUV      (m_X, m_Y, m_Z, 
                                             out CCT, 
                                             out DUV);
            }
            catch (ErrException ae)
            {
                m_LastErrStr    = ae.ToString();

                return (int)ae.GetErrcode();
            }
            catch (Exception e)
            {
                m_LastErrStr    = e.ToString();

                return (int)ObnoRio.ErrCode.SystemError;
            }

            return (int)ErrCode.Ok;        
        }
        
        /// <summary>
        /// idx is passed unchecked to CRI_Ri. An invalid value comes back as that method's error
        /// code or as SystemError.
        /// </summary>
        public int          GetRi           (int idx, out double Ri)
        {
            this.m_LastErrStr   = "";
            Ri                  = 0;

            try 
            {
                Ri              = m_Spectrum.CRI_Ri(idx);

            }
            catch (ErrException ae)
            {
                m_LastErrStr    = ae.ToString();

                return (int)ae.GetErrcode();
            }
            catch (Exception e)
            {
                m_LastErrStr    = e.ToString();

                return (int)ObnoRio.ErrCode.SystemError;
            }

            return (int)ErrCode.Ok;
        }

        public int          GetRa           (out double Ra)
        {
            this.m_LastErrStr   = "";
            Ra                  = 0;

            try 
            {
                // Uses the spectrum stored by ProcessSpectrum, not the stored XYZ.
                Ra              = m_Spectrum.CRI_Ra();
            }
            catch (ErrException ae)
            {
                m_LastErrStr    = ae.ToString();

                return (int)ae.GetErrcode();
            }
            catch (Exception e)
            {
                m_LastErrStr    = e.ToString();

                return (int)ObnoRio.ErrCode.SystemError;
            }

            return (int)ErrCode.Ok;
        
        }

        public int          GetRadiantFlux  (out double RF)
        {
            this.m_LastErrStr   = "";

            // Like GetXYZ, this only reads a field filled by ProcessSpectrum and cannot fail.
            RF                  = m_IntegralValue;

            return (int)ErrCode.Ok;        
        }

        /// <summary>
        /// Unsigned Euclidean distance in uv between the processed spectrum and the reference
        /// color. Spectrum (0.20, 0.31) and reference (0.23, 0.35) give sqrt(0.03² + 0.04²) = 0.05.
        /// </summary>
        public int          GetRefColorDUV  (out double DUV)
        {
            this.m_LastErrStr   = "";

            DUV                 = 0;

            try 
            { 
                double ka, kb;
                m_ColorConv.XYZ_uv    (m_X, m_Y, m_Z, 
                                       out ka, 
                                       out kb);

                double kc, kd;
                m_ColorConv.XYZ_uv    (m_RefCol_X, m_RefCol_Y, m_RefCol_Z, 
                                       out kc, 
                                       out kd);

                // The order of subtraction does not matter, because both differences are squared.
                double kab  = kc-ka;
                double kcd  = kd-kb;

                DUV         = Math.Sqrt(kab*kab+kcd*kcd);
            }
            catch (ErrException ae)
            {
                m_LastErrStr    = ae.ToString();

                return (int)ae.GetErrcode();
            }
            catch (Exception e)
            {
                m_LastErrStr    = e.ToString();

                return (int)ObnoRio.ErrCode.SystemError;
            }

            return (int)ErrCode.Ok;        
        }
    }
}

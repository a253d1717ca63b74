using System;
using System.Runtime.InteropServices;

namespace ObnoRio
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class ColorSpace
	{
		/// <summary>
		/// Every conversion step shares this signature, so the conversion steps can be swapped per
		/// target system.
		/// </summary>
		private delegate void Calc(double in1, double in2, double in3, out double out1, out double out2, out double out3);

        /// <summary>
        /// These values are the same as in COLSPA_TYPE. Each one is a single bit, and
        /// SetUserRGBCoeffs reuses two of them as flags.
        /// </summary>
        private const int _COLSPA_CIE_RGB = 1;
        private const int _COLSPA_S_RGB = 2;
        private const int _COLSPA_EBU_RGB = 4;
        private const int _COLSPA_USER_RGB = 8;
        private const int _COLSPA_XYZ = 16;
        private const int _COLSPA_Lxy = 32;
        private const int _COLSPA_Luv = 64;
        private const int _COLSPA_Lu_v_ = 128;
        private const int _COLSPA_Lsusvs = 256;
        private const int _COLSPA_Cshsss_uv = 512;
        private const int _COLSPA_Lsasbs = 1024;
        private const int _COLSPA_Cshs_ab = 2048;
        private const int _COLSPA_HSV = 4096;
        private const int _COLSPA_HSI = 8192;
        private const int _COLSPA_WST = 16384;
        private const int _COLSPA_LRG = 32768;
        private const int _COLSPA_LWS = 65536;
        private const int _COLSPA_Exy = 131072;
        private const int _COLSPA_Ixy = 262144;

        private ColorConversion m_ColorConversion = new ColorConversion();
        /// <summary>
        /// toRGB and fromRGB are used only for HSV/HSI, or through XYZ_RGB. toXYZ and fromXYZ go
        /// through the XYZ path.
        /// </summary>
        private Calc toRGB;
        private Calc fromRGB;
		private Calc toXYZ;
		private Calc fromXYZ;
        /// <summary>
        /// When true, conversions skip XYZ and use toRGB/fromRGB directly.
        /// </summary>
        private bool m_bDoDirectConversion;

        public enum COLSPA_TYPE
        {
            COLSPA_CIE_RGB			= 1,	// const for rgb-select
            COLSPA_S_RGB			= 2,	// const for srgb-select
            COLSPA_EBU_RGB			= 4,	// const for ebu-rgb-select
            COLSPA_USER_RGB			= 8,	// const for user-rgb-select
            COLSPA_XYZ				= 16,	// const for xyz-select
            COLSPA_Lxy				= 32,	// const for lxy-select
            COLSPA_Luv				= 64,	// const for Luv - select
            COLSPA_Lu_v_			= 128,	// const for Lu'v'-select
            COLSPA_Lsusvs			= 256,	// const for Lsusvs-select
            COLSPA_Cshsss_uv		= 512,	// const for Cshsss_uv-select
            COLSPA_Lsasbs			= 1024,	// const for Lsasbs-select
            COLSPA_Cshs_ab			= 2048,	// const for Cshs_ab-select
            COLSPA_HSV				= 4096,	// const for HSV-select
            COLSPA_HSI				= 8192,	// const for HSI-select
            COLSPA_WST				= 16384,// const for WST-select
            COLSPA_LRG				= 32768,// const for LRG-select
            COLSPA_LWS				= 65536,// const for LWS-select
            COLSPA_Exy				= 131072,// const for Extended-xy-select
            COLSPA_Ixy				= 262144 // const for Intersection-xy-select
		}

        ///////////////////////////////////////////////////////////////////////////////
        /// \brief Konstruktor
        /// \brief Konstruktor
        ///
        /// \param 	kein
        /// \return kein
	
		public ColorSpace() : base()
		{
			// toRGB is set before any destination is chosen, so XYZ_RGB works right after
			// construction. Only HSV/HSI replace it later.
			this.toRGB = new ColorSpace.Calc( m_ColorConversion.XYZ_RGB );
			// The default target is CIE RGB, with an equal-energy reference colour of 17.6965 per
			// channel.
			this.SetDestination((int)COLSPA_TYPE.COLSPA_CIE_RGB, 17.6965, 17.6965, 17.6965);
		}

        ///////////////////////////////////////////////////////////////////////////////
        /// \brief keine Konvertierung
        /// \brief Diese Funktion wird als Funktion mit Funktionszeigern eingesetzt,\n
        /// \brief die Konvertierung wird nicht durchgeführt \n
        ///
        /// \param in1, in2, in3	Kennzahlen des Ausgangstyps
        /// \param out1, out2, out3	Kennzahlen des Zieltyps
        /// \return kein

        private void doNothing( double in1, double in2, double in3, out double out1, out double out2, out double out3 )
		{
			out1 = in1;
			out2 = in2;
			out3 = in3;
		}

        ///////////////////////////////////////////////////////////////////////////////
        /// \brief Konvertierung funktioniert nicht
        /// \brief Diese Funktion wird als Funktion mit Funktionszeigern eingesetzt,\n
        /// \brief die Konvertierung kann nicht durchgeführt werden, weil sie noch nicht\n
        /// \brief erprobt ist. Es wird deshalb eine Exception geworfen. \n
        ///
        /// \param in1, in2, in3	Kennzahlen des Ausgangstyps
        /// \param out1, out2, out3	Kennzahlen des Zieltyps
        /// \return kein
        ///
        /// \exception ErrException ErrCode.NotImplemented

        private void doNotImplemented( double in1, double in2, double in3, out double out1, out double out2, out double out3 )
		{
			// Used as a one-way marker. Here, converting from WST back to RGB throws, while
			// conversion into WST works.
			throw new ErrException( ErrCode.NotImplemented, "" );
		}
		
        ///////////////////////////////////////////////////////////////////////////////
        /// \brief Festlegen des Ziel-Farbsystems
        /// \brief Dient dem Umschalten der Funktionszeiger auf die gewünschten\n
        /// \brief Systeme. \n
        ///
        /// \param ColorSpace Kennnummer des Zielsystems nach eintsprechender Konvertierko
        /// \param ReferenceColor_R, ReferenceColor_G, ReferenceColor_B Normfarbe
        /// \return kein

        public void SetDestination(int ColorSpace, double ReferenceColor_R, double ReferenceColor_G, double ReferenceColor_B)
        {
            double x, y, z;

            // Reset for every target. Only HSV/HSI set them again. An unknown code throws with the
            // flag and toRGB reset and the other delegates left unchanged.
            this.m_bDoDirectConversion = false;
            this.toRGB = new Calc( m_ColorConversion.XYZ_RGB );
            switch( ColorSpace )
            {
                case (int)COLSPA_TYPE.COLSPA_CIE_RGB:
                    this.toXYZ = new Calc( m_ColorConversion.RGB_XYZ );
                    this.fromXYZ = new Calc( m_ColorConversion.XYZ_RGB );
                    break;

                case (int)COLSPA_TYPE.COLSPA_S_RGB:
                    this.toXYZ = new Calc( m_ColorConversion.SRGB_XYZ );
                    this.fromXYZ = new Calc( m_ColorConversion.XYZ_SRGB );
                    break;

                case (int)COLSPA_TYPE.COLSPA_EBU_RGB:
                    this.toXYZ = new Calc( m_ColorConversion.EBURGB_XYZ );
                    this.fromXYZ = new Calc( m_ColorConversion.XYZ_EBURGB );
                    break;

                case (int)COLSPA_TYPE.COLSPA_USER_RGB:
                    this.toXYZ = new Calc( m_ColorConversion.UserRGB_XYZ );
                    this.fromXYZ = new Calc( m_ColorConversion.XYZ_UserRGB );
                    break;

                case (int)COLSPA_TYPE.COLSPA_XYZ:
                    this.toXYZ = new Calc( this.doNothing );
                    this.fromXYZ = new Calc( this.doNothing );
                    break;

                case (int)COLSPA_TYPE.COLSPA_Lxy:
                    this.toXYZ = new Calc( m_ColorConversion.Lxy_XYZ );
                    this.fromXYZ = new Calc( m_ColorConversion.XYZ_Lxy );
                    break;

                case (int)COLSPA_TYPE.COLSPA_Luv:
                    this.toXYZ = new Calc( m_ColorConversion.Luv_XYZ );
                    this.fromXYZ = new Calc( m_ColorConversion.XYZ_Luv );
                    break;

                case (int)COLSPA_TYPE.COLSPA_Lu_v_:
                    this.toXYZ = new Calc( m_ColorConversion.Lu_v__XYZ );
                    this.fromXYZ = new Calc( m_ColorConversion.XYZ_Lu_v_ );
                    break;

                case (int)COLSPA_TYPE.COLSPA_Lsusvs:
                    this.toXYZ = new Calc( m_ColorConversion.Lsusvs_XYZ );
                    this.fromXYZ = new Calc( m_ColorConversion.XYZ_Lsusvs );
                    break;

    			case (int)COLSPA_TYPE.COLSPA_Lsasbs:
                    this.toXYZ = new Calc( m_ColorConversion.Lsasbs_XYZ );
                    this.fromXYZ = new Calc( m_ColorConversion.XYZ_Lsasbs );
    				break;
			
                case (int)COLSPA_TYPE.COLSPA_HSV:
                    // HSV/HSI replace toRGB/fromRGB and leave toXYZ/fromXYZ as they were. After
                    // this, XYZ_RGB calls HSV_RGB or HSI_RGB.
                    this.toRGB = new Calc( m_ColorConversion.HSV_RGB );
                    this.fromRGB = new Calc( m_ColorConversion.RGB_HSV );
                    m_bDoDirectConversion = true;
                    break;
 				
                case (int)COLSPA_TYPE.COLSPA_HSI:
                    this.toRGB = new Calc( m_ColorConversion.HSI_RGB );
                    this.fromRGB = new Calc( m_ColorConversion.RGB_HSI );
                    m_bDoDirectConversion = true;
                    break;

    			case (int)COLSPA_TYPE.COLSPA_WST:
                    // Only the forward direction exists, so ToCIERGB in WST throws NotImplemented.
                    this.toXYZ = new Calc( this.doNotImplemented );
                    this.fromXYZ = new Calc( m_ColorConversion.XYZ_WST );
    				break;
			
                case (int)COLSPA_TYPE.COLSPA_LRG:
                    this.toXYZ = new Calc( m_ColorConversion.Lrg_XYZ );
                    this.fromXYZ = new Calc( m_ColorConversion.XYZ_Lrg );
    				break;
    				
                case (int)COLSPA_TYPE.COLSPA_LWS:
                    this.toXYZ = new Calc( m_ColorConversion.LWS_XYZ );
                    this.fromXYZ = new Calc( m_ColorConversion.XYZ_LWS );
    				break;
                
                case (int)COLSPA_TYPE.COLSPA_Exy:
                    // Exy and Ixy use the same Lxy conversion as COLSPA_Lxy.
                    this.toXYZ = new Calc( m_ColorConversion.Lxy_XYZ );
                    this.fromXYZ = new Calc( m_ColorConversion.XYZ_Lxy );
                    break;

                case (int)COLSPA_TYPE.COLSPA_Ixy:
                    this.toXYZ = new Calc( m_ColorConversion.Lxy_XYZ );
                    this.fromXYZ = new Calc( m_ColorConversion.XYZ_Lxy );
                    break;

                default:
                    throw(new ErrException(ErrCode.IllegalColorSpace, ""));
            }
 			
            // die WeissPunktKorrektur setzen

            this.m_ColorConversion.RGB_XYZ( ReferenceColor_R, ReferenceColor_G, ReferenceColor_B, out x, out y, out z );
            // The white-point reference is recomputed on every SetDestination call. It comes from
            // the given RGB reference converted to XYZ, and it applies whatever the chosen target
            // is.
            this.m_ColorConversion.SetRefColor_XYZ( x, y, z );
        }

        public void SetObserver( ObserverType observer )
        {
            // Only the inner conversion object changes. The white reference set earlier is not
            // recomputed here.
            this.m_ColorConversion.SetObserver( observer );
        }
 		
        ///////////////////////////////////////////////////////////////////////////////
        /// \brief Konvertierung
        /// \brief umrechnung von CIE_RGB in das jeweilige Zielsystem
        ///
        /// \param in1, in2, in3	Kennzahlen CIE-RGB (0..128)
        /// \param out1, out2, out3	Kennzahlen des Zieltyps (0.. 128 max, kein Clipping)
        /// \return kein

        public void FromCIERGB( double in1, double in2, double in3, out double out1, out double out2, out double out3 )
		{
        // In the XYZ path the input is always treated as CIE RGB. The user RGB matrices only take
        // part through toXYZ/fromXYZ.
        if( this.m_bDoDirectConversion )
            {
               this.fromRGB( in1, in2, in3, out out1, out out2, out out3 );
            }
            else
            {
                double X, Y, Z;
                this.m_ColorConversion.RGB_XYZ( in1, in2, in3, out X, out Y, out Z);
                this.fromXYZ( X, Y, Z, out out1, out out2, out out3 );
            }
		}

        ///////////////////////////////////////////////////////////////////////////////
        /// \brief Konvertierung
        /// \brief umrechnung eines Vektors von CIE_RGB in das jeweilige Zielsystem
        ///
        /// \param v	Vektor, der die umzurechnenden Werte enthält
        /// \return kein

        public void FromCIERGB_FloatVector( ref float[] v )
        {
            double X, Y, Z;
            int i, size;
            // Triples are stored as B, G, R: index 3i+2 is passed as the first component and
            // written back to the same place. Elements beyond the last full triple stay untouched.
            size = v.Length / 3;
            for( i=0; i<size; i++ )
            {
                // The result replaces the input in place, in the same reversed order.
                FromCIERGB( v[3*i+2], v[3*i+1], v[3*i], out X, out Y, out Z );
                v[3*i+2] = (float)X;
                v[3*i+1] = (float)Y;
                v[3*i] = (float)Z;
            }
        }

        /// <summary>
        /// ersetzt jede 3er Gruppe RGB durch den CIE-Y Wert, der linear proportional zur Leuchtdichte ist. 
        /// Es ist kein Y-Wert im Sinne der IEC-6-1-... 
        /// (der kleine Unterschied sind die relativ zu einem Weißpunkt genormten Werte).
        /// </summary>
        /// <param name="v"></param>
        public void FromCIERGB_toL_FloatVector(ref float[] v)
        {
            int i, size;
            size = v.Length / 3;
            // Result i is written to v[i]. Because i ≤ 3i, a source triple is never overwritten
            // before it is read. The first third of the array ends up holding the Y values, and
            // the rest keeps its old contents.
            for (i = 0; i < size; i++)
            {
			    v[i] = (float)this.m_ColorConversion.RGB_Y(v[3*i+2], v[3*i+1], v[3*i]);
            }
        }

        ///////////////////////////////////////////////////////////////////////////////
        /// \brief Konvertierung
        /// \brief umrechnung eines Vektors von CIE_RGB in das jeweilige Zielsystem
        ///
        /// \param v	Vektor, der die umzurechnenden Werte enthält
        /// \return kein

        public void FromCIERGB_DoubleVector( ref double[] v)
        {
            double X, Y, Z;
            int i, size;
            size = v.Length/3;
            for (i=0; i<size; i++)
            {
                FromCIERGB( v[3*i+2], v[3*i+1], v[3*i], out X, out Y, out Z);
                v[3 * i + 2] = X;
                v[3 * i + 1] = Y;
                v[3 * i] = Z;
            }
        }

        ///////////////////////////////////////////////////////////////////////////////
        /// \brief Konvertierung der Zielsystemkoordinaten des benutzerdefinierten Systems in CIE_RGB
        /// \brief Diese Funktion konvertiert die Zielsystemkoordinaten, die im benutzerdefinierten 
        /// \brief System vorliegen, nach CIE-RGB
        ///
        /// \param in1, in2, in3	Kennzahlen des benutzerdefinierten Systems (0..128)
        /// \param out1, out2, out3	RGB - Koordinaten (0.. 128 max, kein Clipping)
        /// \return kein

        public void ToCIERGB( double in1, double in2, double in3, out double out1, out double out2, out double out3 )
        {
            // This is the mirror of FromCIERGB. For a non-direct target it decodes through toXYZ
            // and then CIE RGB.
            if( this.m_bDoDirectConversion )
            {
                this.toRGB( in1, in2, in3, out out1, out out2, out out3 );
            }
            else
            {
                double X, Y, Z;
                this.toXYZ( in1, in2, in3, out X, out Y, out Z );
                this.m_ColorConversion.XYZ_RGB( X, Y, Z, out out1, out out2, out out3 );
            }
        }

        ///////////////////////////////////////////////////////////////////////////////
        /// \brief Konvertierung der Zielsystemnkoordinaten des benutzerdefinierten Systems in CIE_RGB
        /// \brief Diese Funktion konvertiert die Zielsystemkoordinaten, die im benutzerdefinierten 
        /// \brief System vorliegen, nach CIE-RGB
        ///
        /// \param in1, in2, in3	Kennzahlen des benutzerdefinierten Systems (0..128)
        /// \param out1, out2, out3	RGB - Koordinaten als Vektor ( 0.. 128 max, kein Clipping)
        /// \return kein

        public void ToCIERGB_FloatVector( ref float[] v )
        {
            double X, Y, Z;
            int i, size;
            size = v.Length / 3;
            for( i=0; i<size; i++ )
            {
                // Same B, G, R order as FromCIERGB_FloatVector, so the two operations reverse each
                // other element by element.
                ToCIERGB( v[3*i+2], v[3*i+1], v[3*i], out X, out Y, out Z );
                v[3*i+2] = (float)X;
                v[3*i+1] = (float)Y;
                v[3*i] = (float)Z;
            }
        }

        ///////////////////////////////////////////////////////////////////////////////
        /// \brief Konvertierung der Zielsystemnkoordinaten des benutzerdefinierten Systems in CIE_RGB
        /// \brief Diese Funktion konvertiert die Zielsystemkoordinaten, die im benutzerdefinierten 
        /// \brief System vorliegen, nach CIE-RGB
        ///
        /// \param in1, in2, in3	Kennzahlen des benutzerdefinierten Systems (0..128)
        /// \param out1, out2, out3	RGB - Koordinaten als Vektor ( 0.. 128 max, kein Clipping)
        /// \return kein

        public void ToCIERGB_DoubleVector( ref double[] v )
        {
            double out1, out2, out3;
            int i, size;
            size = v.Length / 3;
            for( i=0; i<size; i++ )
            {
                this.ToCIERGB( v[3*i+2], v[3*i+1], v[3*i], out out1, out out2, out out3 );
                v[3 * i + 2] = out1;
                v[3 * i + 1] = out2;
                v[3 * i] = out3;
            }
        }

        ///////////////////////////////////////////////////////////////////////////////
        /// \brief geändertes rgb-xyz-Koeffizienten-Set setzen
        /// \brief Diese Funktion setzt im ColorConversion-Objekt neue Koeffizienten für das\n
        /// \brief USER-Farbsystem \n
        ///
        /// \param rgb_xyz double-Vektor der Größe 9 enthält die Koeffizienten für die\n
        /// \param xyz_rgb double-Vektor der Größe 9 enthält die Koeffizienten für die\n 
        /// \param valids entält eine Bitmaske, welche die Gültigkeit der Matrizen \n
        /// \param valids signalisiert \n
        /// \param valids  1.Bit == 1 rgb_xyz gültig \n
        /// \param valids  2.Bit == 1 xyz_rgb gültig \n
        /// \return kein

        public void SetUserRGBCoeffs( double[] rgb_xyz, double[] xyz_rgb, int valids )
        {
            // Bit 1 (value 1) marks rgb_xyz as valid, and bit 2 (value 2) marks xyz_rgb. An array
            // whose bit is clear is ignored and may be null.
            if( ( valids & (int)COLSPA_TYPE.COLSPA_CIE_RGB ) > 0 )
                this.m_ColorConversion.SetUserRGB_XYZ_Coeffs( rgb_xyz );
            if( (valids & (int)COLSPA_TYPE.COLSPA_S_RGB ) > 0 )
                this.m_ColorConversion.SetXYZ_UserRGB_Coeffs( xyz_rgb );
        }

        ///////////////////////////////////////////////////////////////////////////////
        /// \brief rgb-xyz-Koeffizienten-Set abfragen
        /// \brief Diese Funktion liefert die Koeffizienten für das durch den Benutzer\n
        /// \brief definierte Farbsystem \n
        ///
        /// \param rgb_xyz double-Vektor der Größe 9 enthält die Koeffizienten für die\n
        /// \param xyz_rgb double-Vektor der Größe 9 enthält die Koeffizienten für die\n 
        /// \return kein

        public void GetUserRGBCoeffs( out double[] rgb_xyz, out double[] xyz_rgb )
        {
            rgb_xyz = m_ColorConversion.GetUserRGB_XYZ_Coeffs();
            xyz_rgb = m_ColorConversion.GetXYZ_UserRGB_Coeffs();
        }

        ///////////////////////////////////////////////////////////////////////////////
        /// \brief rgb-xyz-Koeffizienten CIE-RGB-Set abfragen
        /// \brief Diese Funktion liefert die Koeffizienten für das CIE-RGB-Farbsystem \n
        ///
        /// \param rgb_xyz double-Vektor der Größe 9 enthält die Koeffizienten für die\n
        /// \param xyz_rgb double-Vektor der Größe 9 enthält die Koeffizienten für die\n 
        /// \return kein

        public void GetRGBCoeffs( out double[] rgb_xyz, out double[] xyz_rgb )
        {
            rgb_xyz = m_ColorConversion.GetRGB_XYZ_Coeffs();
            xyz_rgb = m_ColorConversion.GetXYZ_RGB_Coeffs();
        }

        ///////////////////////////////////////////////////////////////////////////////
        /// \brief rgb-xyz-Koeffizienten sRGB abfragen
        /// \brief Diese Funktion liefert die Koeffizienten für das sRGB-Farbsystem \n
        ///
        /// \param rgb_xyz double-Vektor der Größe 9 enthält die Koeffizienten für die\n
        /// \param xyz_rgb double-Vektor der Größe 9 enthält die Koeffizienten für die\n 
        /// \return kein

        public void GetSRGBCoeffs( out double[] rgb_xyz, out double[] xyz_rgb )
        {
            rgb_xyz = m_ColorConversion.GetSRGB_XYZ_Coeffs();
            xyz_rgb = m_ColorConversion.GetXYZ_SRGB_Coeffs();
        }

        ///////////////////////////////////////////////////////////////////////////////
        /// \brief rgb-xyz-Koeffizienten EBU-RGB abfragen
        /// \brief Diese Funktion liefert die Koeffizienten für das EBU-RGB-Farbsystem \n
        ///
        /// \param rgb_xyz double-Vektor der Größe 9 enthält die Koeffizienten für die\n
        /// \param xyz_rgb double-Vektor der Größe 9 enthält die Koeffizienten für die\n 
        /// \return kein

        public void GetEBURGBCoeffs( out double[] rgb_xyz, out double[] xyz_rgb )
        {
            rgb_xyz = m_ColorConversion.GetEBURGB_XYZ_Coeffs();
            xyz_rgb = m_ColorConversion.GetXYZ_EBURGB_Coeffs();
        }

        ///////////////////////////////////////////////////////////////////////////////
        /// \brief Konvertierung der XYZ-Koordinaten in das aktuelle RGB-System
        /// \brief Diese Funktion wandelt die XYZ-Koordinaten in das aktuellen RGB-System\n
        /// 
        /// \param X Y Z		X-, Y-, Z-Koordinate im XYZ-System 0..1
        /// \param R G B		RGB-Koordinate des aktuellen RGB-Systems 0..128
        /// \return kein

        public void XYZ_RGB( double X, double Y, double Z, out double R, out double G, out double B)
        {
            // This delegates to toRGB, whatever the last SetDestination set it to.
            this.toRGB( X, Y, Z, out R, out G, out B );
        }

        ///////////////////////////////////////////////////////////////////////////////
        /// \brief Konvertierung der XYZ-Koordinaten in das aktuelle RGB-System
        /// \brief Diese Funktion wandelt die XYZ-Koordinaten in das aktuellen RGB-System\n
        /// 
        /// \param v	Vektor, der die umzurechnenden Werte enthält
        /// \return kein

        public void XYZ_RGB_Vector( ref float[] v )
        {
            double X, Y, Z;
            int i, size;
            size = v.Length / 3;
            for( i=0; i<size; i++ )
            {
                // Same reversed storage order as the other vector methods.
                this.toRGB( v[3*i+2], v[3*i+1], v[3*i], out X, out Y, out Z);
                v[3*i+2] = (float)X;
                v[3*i+1] = (float)Y;
                v[3*i] = (float)Z;
            }
        }
	}
}

/*
 * Converts colour values between CIE XYZ and other representations: fixed and user-settable 3×3
 * RGB matrices, chromaticity coordinates (xy, uv, u'v', rg), CIE L*u*v* and L*a*b*, HSI and HSV,
 * and two helper-backed forms (W/S and correlated colour temperature with DUV). Most conversions
 * go into or out of XYZ, and chained ones reuse simpler methods; for example, Lsusvs_XYZ goes
 * through Lu_v__XYZ and then Luv_XYZ. The constructor sets a reference white to the D65
 * illuminant, and it can be replaced later. That white is stored as XYZ plus its u'v', and the
 * L*-based methods scale by it. The W/S and CCT helpers are created only on first use and pick up
 * the current observer (and, for W/S, the reference) at that moment; later setter calls forward
 * new values to whichever helpers already exist. Negative XYZ components are rejected with
 * ErrException through XYZSum, and depending on the method, near-black input either yields zeros
 * or throws.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ObnoRio
{
    /// <summary>
    /// AutoDual makes the runtime generate a dual COM interface from the public methods, so COM
    /// clients can call them directly; results come back through out parameters.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ColorConversion
    {
        #region Variables

        /// <summary>
        /// Exponent for cube roots in the forward L*a*b* and L*u*v* formulas, and the 16/116 offset
        /// used by the linear branch below the 0.008856 threshold in both directions.
        /// </summary>
        private const double c_dEinDrittel = 1 / 3.0;
        private const double c_d16d116 = 16.0 / 116.0;

        //------------------------------------------------
        //Klassenvariablen
        //------------------------------------------------
        //Referenzwerte:
        private double m_RefColorX = 0;
        /// <summary>
        /// Reference white Y (X is declared just above, Z just below). Only SetRefColor_XYZ and
        /// SetRefColor_xy change them, and their chromaticity checks keep X and Y positive, so the
        /// divisions by them in the L* methods have a non-zero divisor.
        /// </summary>
        private double m_RefColorY = 0;
        private double m_RefColorZ = 0;
        /// <summary>
        /// The reference white's u'v' is cached here because XYZ_Lsusvs subtracts it and Lsusvs_XYZ
        /// adds it back on every call. Both setters recompute it whenever the reference XYZ
        /// changes.
        /// </summary>
        private double m_RefColorU_ = 0;
        private double m_RefColorV_ = 0;

        /// <summary>
        /// The user tables start out as the very same array objects as the built-in RGB tables.
        /// They stay that way until SetUserRGB_XYZ_Coeffs or SetXYZ_UserRGB_Coeffs replace the
        /// reference.
        /// </summary>
        private double[] m_UserRGB_XYZ_Coeffs = s_RGB_XYZ_Coeffs;
        private double[] m_XYZ_UserRGB_Coeffs = s_XYZ_RGB_Coeffs;

        /// <summary>
        /// Each table is a 3×3 matrix stored row by row. Output component n is entries [3n], [3n+1]
        /// and [3n+2] times the three inputs. RGB_Y reuses the second row of this table, and
        /// Lrg_XYZ repeats its values as literals.
        /// </summary>
        private static readonly double[] s_RGB_XYZ_Coeffs = new double[] { 2.7689, 1.7518, 1.1302, 
                                                                       1.0000, 4.5907, 0.0601,
                                                                       0.0000, 0.0565, 5.5943 };

        private static readonly double[] s_XYZ_RGB_Coeffs = new double[] { 0.418455786, -0.158662225, -0.082834873,
                                                                    -0.091164990, 0.252426742, 0.015705955,
                                                                    0.000920727, -0.002549400, 0.178594751 };

        private static readonly double[] s_XYZ_SRGB_Coeffs = new double[] { 3.240625477, -1.537207972, -0.498628599,
                                                                         -0.968930715, 1.875756061, 0.041517524,
                                                                         0.055710120, -0.204021051, 1.056995942 };

        private static readonly double[] s_SRGB_XYZ_Coeffs = new double[] { 0.4124, 0.3576, 0.1805,
                                                                         0.2126, 0.7152, 0.0722,
                                                                         0.0193, 0.1192, 0.9505 };

        private static readonly double[] s_XYZ_EBURGB_Coeffs = new double[] { 3.05958989, -1.39274638, -0.474677324,
                                                                           -0.967628725, 1.874840829, 0.04166583,
                                                                           0.068796524, -0.229898168, 1.069304567 };

        private static readonly double[] s_EBURGB_XYZ_Coeffs = new double[] { 0.431, 0.342, 0.178,
                                                                           0.222, 0.707, 0.071,
                                                                           0.020, 0.130, 0.939 };

        /// <summary>
        /// The observer is passed to each helper when it is created and again by SetObserver, so
        /// every helper sees the same observer as this object.
        /// </summary>
        private ObserverType m_Observer = ObserverType.CIE1931_2deg;


        /// <summary>
        /// Both helpers are null until the first method that needs one calls InitXYZ2WSClass or
        /// InitXYZ2CCTClass. Every caller runs the Init method before touching the field.
        /// </summary>
        private XYZ2WSClass m_XYZ2WSClass;
        private XYZ2CCTClass m_XYZ2CCTClass;
        //------------------------------------------------

        #endregion

        #region Private methods

        private string XYZSumString(double X, double Y, double Z)
        {
            // Builds the text attached to XYZIsOutOfLegalRange errors, for example "X=1, Y=-0.5,
            // Z=2", so the message shows which input was rejected.
            System.Text.StringBuilder sbResult = new System.Text.StringBuilder();
            sbResult.AppendFormat("X={0}, Y={1}, Z={2}", X, Y, Z);
            return sbResult.ToString();
        }

        /// <summary>
        /// Validation and summation in one step: any negative component throws, even if the total
        /// would be positive. A zero sum is allowed here, so each caller decides whether black is
        /// an error (XYZ_xy, XYZ_uv, XYZ_u_v_) or yields zeros (XYZ_Lsusvs, XYZ_Lsasbs, XYZ_rg).
        /// </summary>
        private double XYZSum(double X, double Y, double Z)
        {
            if (X < 0)
                throw new ErrException(ErrCode.XYZIsOutOfLegalRange, XYZSumString(X, Y, Z));
            if (Y < 0)
                throw new ErrException(ErrCode.XYZIsOutOfLegalRange, XYZSumString(X, Y, Z));
            if (Z < 0)
                throw new ErrException(ErrCode.XYZIsOutOfLegalRange, XYZSumString(X, Y, Z));
            return (X + Y + Z);
        }

        private void InitXYZ2WSClass()
        {
            // The helper is created once and receives the observer and reference white current at
            // that moment. After that, only SetObserver and the SetRefColor methods update it.
            if (m_XYZ2WSClass == null)
            {
                m_XYZ2WSClass = new XYZ2WSClass();
                m_XYZ2WSClass.SetObserver(m_Observer);
                m_XYZ2WSClass.SetRefColor(m_RefColorX, m_RefColorY, m_RefColorZ);
            }
        }

        private void InitXYZ2CCTClass()
        {
            // Unlike the W/S helper, this one only receives the observer. Changing the reference
            // white has no effect on CCT results.
            if (m_XYZ2CCTClass == null)
            {
                m_XYZ2CCTClass = new XYZ2CCTClass();
                m_XYZ2CCTClass.SetObserver(m_Observer);
            }
        }
        #endregion

        #region Public methods

        public ColorConversion()
        {
            // The reference is set before the observer. Both helpers are still null at this point,
            // so neither setter forwards anything; the values only reach the helpers when the Init
            // methods first create them.
            SetRefColor(StandardIlluminantType.StandardIlluminant_D65);
            SetObserver(ObserverType.CIE1931_2deg);
        }

        /// <summary>
        /// Arrays longer than 9 are accepted, and only the first nine entries are used. The array
        /// reference itself is stored, so later writes by the caller into that array change what
        /// UserRGB_XYZ computes.
        /// </summary>
        public void SetUserRGB_XYZ_Coeffs(double[] coeffs)
        {
            if (coeffs.Length < 9)
                throw new ErrException(ErrCode.IllegalCountOfCoeffs, "");
            m_UserRGB_XYZ_Coeffs = coeffs;
        }

        public void SetXYZ_UserRGB_Coeffs(double[] coeffs)
        {
            if (coeffs.Length < 9)
                throw new ErrException(ErrCode.IllegalCountOfCoeffs, "");
            m_XYZ_UserRGB_Coeffs = coeffs;
        }

        /// <summary>
        /// Returns the shared static array itself, not a copy. Writing into it changes the table
        /// used by every instance, and also the user table of any instance that still holds its
        /// default.
        /// </summary>
        public double[] GetRGB_XYZ_Coeffs()
        {
            return s_RGB_XYZ_Coeffs;
        }

        public double[] GetXYZ_RGB_Coeffs()
        {
            return s_XYZ_RGB_Coeffs;
        }

        public double[] GetSRGB_XYZ_Coeffs()
        {
            return s_SRGB_XYZ_Coeffs;
        }

        public double[] GetXYZ_SRGB_Coeffs()
        {
            return s_XYZ_SRGB_Coeffs;
        }

        public double[] GetEBURGB_XYZ_Coeffs()
        {
            return s_EBURGB_XYZ_Coeffs;
        }

        public double[] GetXYZ_EBURGB_Coeffs()
        {
            return s_XYZ_EBURGB_Coeffs;
        }

        public double[] GetUserRGB_XYZ_Coeffs()
        {
            return m_UserRGB_XYZ_Coeffs;
        }

        public double[] GetXYZ_UserRGB_Coeffs()
        {
            return m_XYZ_UserRGB_Coeffs;
        }

        public void SetObserver(ObserverType observer)
        {
            // The new observer is stored and then forwarded to whichever helpers already exist.
            // Helpers created later take m_Observer in their Init method.
            Intern.ObserverName(observer);
            m_Observer = observer;
            if (m_XYZ2WSClass != null)
                m_XYZ2WSClass.SetObserver(observer);
            if (m_XYZ2CCTClass != null)
                m_XYZ2CCTClass.SetObserver(observer);
        }

        /// <summary>
        /// Builds the reference white with Y fixed at 100. For example, x=0.3, y=0.3 gives X =
        /// 0.3·100/0.3 = 100 and Z = 100/0.3 − 100 − 100 ≈ 133.33. Both x and y must be at least
        /// 0.00001.
        /// </summary>
        public void SetRefColor_xy(double kX, double kY)
        {
            if (kX < 0.00001)
                throw new ErrException(ErrCode.IllegalRefColor, "");
            if (kY < 0.00001)
                throw new ErrException(ErrCode.IllegalRefColor, "");
            Lxy_XYZ(100, kX, kY, out m_RefColorX, out m_RefColorY, out m_RefColorZ);
            XYZ_u_v_(m_RefColorX, m_RefColorY, m_RefColorZ, out m_RefColorU_, out m_RefColorV_);
            if (m_XYZ2WSClass != null)
                m_XYZ2WSClass.SetRefColor(m_RefColorX, m_RefColorY, m_RefColorZ);
        }

        public void SetRefColor_XYZ(double X, double Y, double Z)
        {
            double kX, kY;
            // Chromaticity is checked before any field is assigned, so a rejected colour leaves
            // the previous reference intact. XYZ_xy also throws for negative components or an
            // all-zero input.
            XYZ_xy(X, Y, Z, out kX, out kY);
            if (kX < 0.00001)
                throw new ErrException(ErrCode.IllegalRefColor, "");
            if (kY < 0.00001)
                throw new ErrException(ErrCode.IllegalRefColor, "");
            m_RefColorX = X;
            m_RefColorY = Y;
            m_RefColorZ = Z;
            XYZ_u_v_(m_RefColorX, m_RefColorY, m_RefColorZ, out m_RefColorU_, out m_RefColorV_);
            if (m_XYZ2WSClass != null)
                m_XYZ2WSClass.SetRefColor(m_RefColorX, m_RefColorY, m_RefColorZ);
        }

        public void SetRefColor(StandardIlluminant illuminant)
        {
            double Xn, Yn, Zn;
            // Takes the illuminant's XYZ and routes it through SetRefColor_XYZ, so the same checks
            // and the u'v' refresh apply.
            illuminant.XYZ(out Xn, out Yn, out Zn);
            SetRefColor_XYZ(Xn, Yn, Zn);
        }

        public void SetRefColor(StandardIlluminantType illuminantType)
        {
            // Same path as the StandardIlluminant overload, but builds the illuminant from its
            // type first.
            StandardIlluminant illuminant = new StandardIlluminant(illuminantType);
            double Xn, Yn, Zn;
            illuminant.XYZ(out Xn, out Yn, out Zn);
            SetRefColor_XYZ(Xn, Yn, Zn);
        }

        public void RGB_XYZ(double R, double G, double B, out double X, out double Y, out double Z)
        {
            // A plain matrix-times-vector product with no clamping or gamma step. Negative or
            // out-of-range RGB values pass straight through into XYZ.
            X = s_RGB_XYZ_Coeffs[0] * R + s_RGB_XYZ_Coeffs[1] * G + s_RGB_XYZ_Coeffs[2] * B;
            Y = s_RGB_XYZ_Coeffs[3] * R + s_RGB_XYZ_Coeffs[4] * G + s_RGB_XYZ_Coeffs[5] * B;
            Z = s_RGB_XYZ_Coeffs[6] * R + s_RGB_XYZ_Coeffs[7] * G + s_RGB_XYZ_Coeffs[8] * B;
        }

        public void SRGB_XYZ(double R, double G, double B, out double X, out double Y, out double Z)
        {
            X = s_SRGB_XYZ_Coeffs[0] * R + s_SRGB_XYZ_Coeffs[1] * G + s_SRGB_XYZ_Coeffs[2] * B;
            Y = s_SRGB_XYZ_Coeffs[3] * R + s_SRGB_XYZ_Coeffs[4] * G + s_SRGB_XYZ_Coeffs[5] * B;
            Z = s_SRGB_XYZ_Coeffs[6] * R + s_SRGB_XYZ_Coeffs[7] * G + s_SRGB_XYZ_Coeffs[8] * B;
        }

        public void EBURGB_XYZ(double R, double G, double B, out double X, out double Y, out double Z)
        {
            X = s_EBURGB_XYZ_Coeffs[0] * R + s_EBURGB_XYZ_Coeffs[1] * G + s_EBURGB_XYZ_Coeffs[2] * B;
            Y = s_EBURGB_XYZ_Coeffs[3] * R + s_EBURGB_XYZ_Coeffs[4] * G + s_EBURGB_XYZ_Coeffs[5] * B;
            Z = s_EBURGB_XYZ_Coeffs[6] * R + s_EBURGB_XYZ_Coeffs[7] * G + s_EBURGB_XYZ_Coeffs[8] * B;
        }

        public double RGB_Y(double R, double G, double B)
        {
            // Computes only the Y row of RGB_XYZ, for callers that need luminance alone.
            return (s_RGB_XYZ_Coeffs[3] * R + s_RGB_XYZ_Coeffs[4] * G + s_RGB_XYZ_Coeffs[5] * B);
        }

        public void UserRGB_XYZ(double R, double G, double B, out double X, out double Y, out double Z)
        {
            // Same product as RGB_XYZ, but with whatever table SetUserRGB_XYZ_Coeffs last stored.
            X = m_UserRGB_XYZ_Coeffs[0] * R + m_UserRGB_XYZ_Coeffs[1] * G + m_UserRGB_XYZ_Coeffs[2] * B;
            Y = m_UserRGB_XYZ_Coeffs[3] * R + m_UserRGB_XYZ_Coeffs[4] * G + m_UserRGB_XYZ_Coeffs[5] * B;
            Z = m_UserRGB_XYZ_Coeffs[6] * R + m_UserRGB_XYZ_Coeffs[7] * G + m_UserRGB_XYZ_Coeffs[8] * B;
        }

        public void Lxy_XYZ(double L, double kX, double kY, out double X, out double Y, out double Z)
        {
            // Any L below 1e-10 (zero or negative) returns black without checking the
            // chromaticity.
            if (L < 0.0000000001)
            {
                X = 0;
                Y = 0;
                Z = 0;
            }
            else
            {
                Y = L;
                if (kY < 0.0000000001)
                    throw new ErrException(ErrCode.LittleYIsTooSmall, "");
                // With Y = L, X = x·Y/y and Z = Y/y − X − Y, which equals Y·(1−x−y)/y. For
                // example, L=50, x=0.25, y=0.5 gives X=25, Y=50, Z=25. Both x and y must be at
                // least 1e-10 or the method throws.
                X = kX * Y / kY;
                if (kX < 0.0000000001)
                    throw new ErrException(ErrCode.LittleXIsTooSmall, "");
                Z = X / kX - X - Y;
            }
        }

        public void Luv_XYZ(double L, double kU, double kV, out double X, out double Y, out double Z)
        {
            // Rebuilds XYZ from CIE 1960 u,v with Y = L: X = 1.5·Y·u/v and Z = Y·(4 − u −
            // 10v)/(2v). A v of zero or below gives black instead of dividing by it.
            if (kV > 0)
            {
                X = 1.5 * L * kU / kV;
                Y = L;
                Z = 0.5 * L * (4.0 - kU - 10.0 * kV) / kV;
            }
            else
            {
                X = Z = Y = 0;
            }
        }

        public void Lu_v__XYZ(double L, double kU_, double kV_, out double X, out double Y, out double Z)
        {
            // In CIE 1976 coordinates v' is 1.5 times the 1960 v, so dividing by 1.5 lets Luv_XYZ
            // do the work; u' and u are equal.
            Luv_XYZ(L, kU_, kV_ / 1.5, out X, out Y, out Z);
        }

        public void Lsusvs_XYZ(double Ls, double kUs, double kVs, out double X, out double Y, out double Z)
        {
            double kU_;
            double kV_;
            // Inverts u* = 13·L*·(u' − u'n), using the u'n and v'n cached for the reference white.
            kU_ = m_RefColorU_ + kUs / (13 * Ls);
            kV_ = m_RefColorV_ + kVs / (13 * Ls);
            double Y_;
            if (Ls > 8)
            {
                double dGross;
                dGross = (Ls + 16) / 116;
                Y_ = dGross * dGross * dGross * m_RefColorY;
            }
            else
            {
                Y_ = m_RefColorY * Ls / 903.3;
            }
            Lu_v__XYZ(Y_, kU_, kV_, out X, out Y, out Z);
        }

        public void Lsasbs_XYZ(double Ls, double kAs, double kBs, out double X, out double Y, out double Z)
        {
            double fY, fX, fZ;

            // Recovers Y from L* exactly as in Lsusvs_XYZ. fY is then the L*a*b* function value
            // that a* and b* are offsets from.
            if (Ls > 8)
            {
                double dGross;
                dGross = (Ls + 16) / 116;
                Y = m_RefColorY * dGross * dGross * dGross;
                // This is the cube root of Y/Yn, which equals (L*+16)/116 here.
                fY = Math.Exp(Math.Log(Y / m_RefColorY) / 3.0);

            }
            else
            {
                Y = m_RefColorY * Ls / 903.3;
                fY = 7.787 * (Y / m_RefColorY) + c_d16d116;
            }
            // For X and Z, 0.20689 is the cube root of 0.008856 to the digits shown. Above it the
            // cube law is inverted; below it the linear segment f = 7.787·t + 16/116 is solved for
            // t. Example: L*=50, a*=0 gives fX = fY ≈ 0.5862, so X ≈ 0.2014·Xn.
            fX = fY + kAs / 500;
            if (fX > 0.20689)
            {
                X = m_RefColorX * fX * fX * fX;
            }
            else
            {
                X = m_RefColorX * (fX - c_d16d116) / 7.787;
            }
            fZ = fY - kBs / 200;
            if (fZ > 0.20689)
            {
                Z = m_RefColorZ * fZ * fZ * fZ;
            }
            else
            {
                Z = m_RefColorZ * (fZ - c_d16d116) / 7.787;
            }
        }

        /// <summary>
        /// The constants repeat the rows of s_RGB_XYZ_Coeffs and must be kept in step with that
        /// table. Y is taken as L, and the second row scales r, g, b to it.
        /// </summary>
        public void Lrg_XYZ(double L, double kr, double kg, out double X, out double Y, out double Z)
        {
            if (L != 0)
            {
                double kb = 1 - kr - kg;
                // Example: kr=1, kg=0 gives kb=0, k=L, X=2.7689·L, Y=L and Z=0.
                double k = L / (1.0000 * kr + 4.5907 * kg + 0.0601 * kb);
                X = k * (2.7689 * kr + 1.7518 * kg + 1.1302 * kb);
                Y = L;
                Z = k * (0.0565 * kg + 5.5943 * kb);
            }
            else
            {
                Z = Y = X = 0;
            }
        }

        public void LWS_XYZ(double L, double W, double S, out double X, out double Y, out double Z)
        {
            double kx, ky;
            // W/S goes to xy through the W/S helper, then xy and L go to XYZ with the zero-L and
            // small-x,y rules of Lxy_XYZ.
            WS_kxky(W, S, out kx, out ky);
            Lxy_XYZ(L, kx, ky, out X, out Y, out Z);
        }

        public void LCCTDUV_XYZ(double L, double CCT, double DUV, out double X, out double Y, out double Z)
        {
            InitXYZ2CCTClass();
            double kU, kV;
            // The helper's u,v are passed to Luv_XYZ, which reads them as CIE 1960 coordinates, so
            // the helper must return that kind.
            m_XYZ2CCTClass.CorColorTemp2kukv(CCT, DUV, out kU, out kV);
            Luv_XYZ(L, kU, kV, out X, out Y, out Z);
        }

        public void XYZ_RGB(double X, double Y, double Z, out double R, out double G, out double B)
        {
            // Matrix product with the built-in table. Results can be negative for colours outside
            // the RGB gamut, which XYZ_rg must handle.
            R = s_XYZ_RGB_Coeffs[0] * X + s_XYZ_RGB_Coeffs[1] * Y + s_XYZ_RGB_Coeffs[2] * Z;
            G = s_XYZ_RGB_Coeffs[3] * X + s_XYZ_RGB_Coeffs[4] * Y + s_XYZ_RGB_Coeffs[5] * Z;
            B = s_XYZ_RGB_Coeffs[6] * X + s_XYZ_RGB_Coeffs[7] * Y + s_XYZ_RGB_Coeffs[8] * Z;
        }

        public void XYZ_SRGB(double X, double Y, double Z, out double R, out double G, out double B)
        {
            R = s_XYZ_SRGB_Coeffs[0] * X + s_XYZ_SRGB_Coeffs[1] * Y + s_XYZ_SRGB_Coeffs[2] * Z;
            G = s_XYZ_SRGB_Coeffs[3] * X + s_XYZ_SRGB_Coeffs[4] * Y + s_XYZ_SRGB_Coeffs[5] * Z;
            B = s_XYZ_SRGB_Coeffs[6] * X + s_XYZ_SRGB_Coeffs[7] * Y + s_XYZ_SRGB_Coeffs[8] * Z;
        }

        public void XYZ_EBURGB(double X, double Y, double Z, out double R, out double G, out double B)
        {
            R = s_XYZ_EBURGB_Coeffs[0] * X + s_XYZ_EBURGB_Coeffs[1] * Y + s_XYZ_EBURGB_Coeffs[2] * Z;
            G = s_XYZ_EBURGB_Coeffs[3] * X + s_XYZ_EBURGB_Coeffs[4] * Y + s_XYZ_EBURGB_Coeffs[5] * Z;
            B = s_XYZ_EBURGB_Coeffs[6] * X + s_XYZ_EBURGB_Coeffs[7] * Y + s_XYZ_EBURGB_Coeffs[8] * Z;
        }

        public void XYZ_UserRGB(double X, double Y, double Z, out double R, out double G, out double B)
        {
            // Uses the table most recently given to SetXYZ_UserRGB_Coeffs, or the built-in XYZ→RGB
            // table if none was set.
            R = m_XYZ_UserRGB_Coeffs[0] * X + m_XYZ_UserRGB_Coeffs[1] * Y + m_XYZ_UserRGB_Coeffs[2] * Z;
            G = m_XYZ_UserRGB_Coeffs[3] * X + m_XYZ_UserRGB_Coeffs[4] * Y + m_XYZ_UserRGB_Coeffs[5] * Z;
            B = m_XYZ_UserRGB_Coeffs[6] * X + m_XYZ_UserRGB_Coeffs[7] * Y + m_XYZ_UserRGB_Coeffs[8] * Z;
        }

        public void XYZ_Lxy(double X, double Y, double Z, out double L, out double kX, out double kY)
        {
            XYZ_xy(X, Y, Z, out kX, out kY);
            // L here is Y itself, not CIE L*; the same holds for XYZ_Luv, XYZ_Lu_v_, XYZ_Lrg,
            // XYZ_LWS and XYZ_LCCTDUV. The inverse methods set Y = L accordingly.
            L = Y;
        }

        public void XYZ_Luv(double X, double Y, double Z, out double L, out double kU, out double kV)
        {
            XYZ_uv(X, Y, Z, out kU, out kV);
            L = Y;
        }

        public void XYZ_Lu_v_(double X, double Y, double Z, out double L, out double kU_, out double kV_)
        {
            XYZ_u_v_(X, Y, Z, out kU_, out kV_);
            L = Y;
        }

        public void XYZ_Lsusvs(double X, double Y, double Z, out double Ls, out double kUs, out double kVs)
        {
            // A near-zero sum gives zeros instead of an exception, unlike XYZ_u_v_. Negative
            // components still throw inside XYZSum.
            if (XYZSum(X, Y, Z) > 0.0000000001)
            {
                double dYRatio;
                dYRatio = Y / m_RefColorY;
                // Example: Y equal to the reference Y gives ratio 1 and L* = 116·1 − 16 = 100. If
                // u'v' also matches the reference, u* = v* = 0.
                if (dYRatio > 0.008856)
                    Ls = 116 * Math.Pow(dYRatio, c_dEinDrittel) - 16;
                else
                    Ls = 903.3 * dYRatio;

                double dU, dV;
                XYZ_u_v_(X, Y, Z, out dU, out dV);
                kUs = 13 * Ls * (dU - m_RefColorU_);
                kVs = 13 * Ls * (dV - m_RefColorV_);
            }
            else
            {
                Ls = kUs = kVs = 0;
            }
        }

        public void XYZ_Lsasbs(double X, double Y, double Z, out double Ls, out double kAs, out double kBs)
        {
            // Black returns zeros. Each component is divided by the matching reference component,
            // so the reference white decides what counts as neutral.
            if (XYZSum(X, Y, Z) > 0.0000000001)
            {
                double fX, fY, fZ;

                // Each ratio goes through the same two-piece function: cube root above 0.008856,
                // otherwise 7.787·t + 16/116. Example: Y = Yn/8 gives fY = 0.5 and L* = 116·0.5 −
                // 16 = 42.
                fX = X / m_RefColorX;
                if (fX > 0.008856)
                    fX = Math.Pow(fX, c_dEinDrittel);
                else
                    fX = 7.787 * fX + c_d16d116;

                fY = Y / m_RefColorY;
                if (fY > 0.008856)
                    fY = Math.Pow(fY, c_dEinDrittel);
                else
                    fY = 7.787 * fY + c_d16d116;

                fZ = Z / m_RefColorZ;
                if (fZ > 0.008856)
                    fZ = Math.Pow(fZ, c_dEinDrittel);
                else
                    fZ = 7.787 * fZ + c_d16d116;

                Ls = 116 * fY - 16;
                kAs = 500 * (fX - fY);
                kBs = 200 * (fY - fZ);

            }
            else
            {
                Ls = kAs = kBs = 0;
            }
        }

        public void XYZ_Lrg(double X, double Y, double Z, out double L, out double kR, out double kG)
        {
            // The chromaticity comes from the built-in RGB table, not the user table. L is Y.
            XYZ_rg(X, Y, Z, out kR, out kG);
            L = Y;
        }

        public void XYZ_WS(double X, double Y, double Z, out double W, out double S)
        {
            InitXYZ2WSClass();
            // W and S come from the helper, computed against the reference white it received last.
            m_XYZ2WSClass.XYZ2WS(X, Y, Z, out W, out S);
        }

        public void XYZ_LWS(double X, double Y, double Z, out double L, out double W, out double S)
        {
            InitXYZ2WSClass();
            m_XYZ2WSClass.XYZ2WS(X, Y, Z, out W, out S);
            L = Y;
        }

        /// <summary>
        /// Both helpers must exist before use, hence the two Init calls. W/S depend on the
        /// reference white, while T comes from the CCT helper alone.
        /// </summary>
        public void XYZ_WST(double X, double Y, double Z, out double W, out double S, out double T)
        {
            InitXYZ2WSClass();
            InitXYZ2CCTClass();
            m_XYZ2WSClass.XYZ2WS(X, Y, Z, out W, out S);
            m_XYZ2CCTClass.XYZtoCorColorTemp(X, Y, Z, out T);
        }

        public void XYZ_CCT(double X, double Y, double Z, out double CCT)
        {
            InitXYZ2CCTClass();
            // The CCT helper is created on demand; this overload returns only the temperature.
            m_XYZ2CCTClass.XYZtoCorColorTemp(X, Y, Z, out CCT);
        }

        public void XYZ_CCTDUV(double X, double Y, double Z, out double CCT, out double DUV)
        {
            InitXYZ2CCTClass();
            // Same helper call as XYZ_CCT, using the overload that also gives the distance DUV.
            m_XYZ2CCTClass.XYZtoCorColorTemp(X, Y, Z, out CCT, out DUV);
        }

        public void XYZ_LCCTDUV(double X, double Y, double Z, out double L, out double CCT, out double DUV)
        {
            InitXYZ2CCTClass();
            m_XYZ2CCTClass.XYZtoCorColorTemp(X, Y, Z, out CCT, out DUV);
            L = Y;
        }

        public void XYZ_xy(double X, double Y, double Z, out double kX, out double kY)
        {
            double dSum;
            dSum = XYZSum(X, Y, Z);
            // The cutoff is tiny, so only an effectively all-zero input throws. Example: X = Y = Z
            // = 1 gives x = y = 1/3.
            if (dSum < 0.00000000000000000001)
                throw new ErrException(ErrCode.XYZIsOutOfLegalRange, XYZSumString(X, Y, Z));
            kX = X / dSum;
            kY = Y / dSum;
        }

        public void XYZ_uv(double X, double Y, double Z, out double kU, out double kV)
        {
            double dSum;
            dSum = XYZSum(X, Y, Z);
            if (dSum < 0.00000000000000000001)
                throw new ErrException(ErrCode.XYZIsOutOfLegalRange, XYZSumString(X, Y, Z));
            // The denominator is (X + 15Y + 3Z)/2, so 2X/d = 4X/(X+15Y+3Z) and 3Y/d =
            // 6Y/(X+15Y+3Z), the CIE 1960 u and v.
            dSum = 0.5 * X + 7.5 * Y + 1.5 * Z;
            kU = 2.0 * X / dSum;
            kV = 3.0 * Y / dSum;
        }

        /// <summary>
        /// Same denominator as XYZ_uv. Only v' differs, at 9Y/(X+15Y+3Z), which is 1.5 times the
        /// 1960 v.
        /// </summary>
        public void XYZ_u_v_(double X, double Y, double Z, out double kU_, out double kV_)
        {
            double dSum;
            dSum = XYZSum(X, Y, Z);
            if (dSum < 0.00000000000000000001)
                throw new ErrException(ErrCode.XYZIsOutOfLegalRange, XYZSumString(X, Y, Z));

            dSum = 0.5 * X + 7.5 * Y + 1.5 * Z;
            kU_ = 2.0 * X / dSum;
            kV_ = 4.5 * Y / dSum;
        }

        public void XYZ_usvs(double X, double Y, double Z, out double kUs, out double kVs)
        {
            double Ls;
            // The L* result is discarded; the zero and negative-input rules of XYZ_Lsusvs still
            // apply.
            XYZ_Lsusvs(X, Y, Z, out Ls, out kUs, out kVs);
        }

        public void XYZ_asbs(double X, double Y, double Z, out double kAs, out double kBs)
        {
            // The L* result is discarded; the zero and negative-input rules of XYZ_Lsasbs still
            // apply.
            double Ls;
            XYZ_Lsasbs(X, Y, Z, out Ls, out kAs, out kBs);
        }

        public void XYZ_rg(double X, double Y, double Z, out double kR, out double kG)
        {
            double dSum;

            dSum = XYZSum(X, Y, Z);
            // Black gives r = g = 0 instead of throwing.
            if (dSum < 0.0000000001)
            {
                kR = 0;
                kG = 0;
            }
            else
            {
                double R, G, B;

                XYZ_RGB(X, Y, Z, out R, out G, out B);
                // The sum of R, G and B can be close to zero even for valid XYZ, because the
                // matrix produces negative components. Math.Abs catches a negative near-zero sum
                // as well.
                dSum = R + G + B;
                if (Math.Abs(dSum) < 0.0000000001)
                    throw new ErrException(ErrCode.DivisionByZero, "");
                kR = R / dSum;
                kG = G / dSum;
            };
        }

        public void RGB_HSI(double R, double G, double B, out double H, out double S, out double I)
        {
            double diff_RG, diff_RB, diff_GB;
            double minimum;
            double dNenner;
            double alpha;

            // A non-positive total gives H = S = I = 0. Example: R=1, G=0, B=0 gives I = 1/3 and S
            // = 1 − 3·0/1 = 1.
            dNenner = R + G + B;

            if (dNenner > 0)
            {

                diff_RG = R - G;
                diff_RB = R - B;
                diff_GB = G - B;

                // Finds the smallest of the three components by pairwise comparison; S depends
                // only on that minimum and the sum.
                if (R < G)
                    if (R < B)
                        minimum = R;
                    else
                        minimum = B;
                else
                    if (G < B)
                        minimum = G;
                    else
                        minimum = B;

                I = dNenner / 3;
                S = 1 - 3 * minimum / dNenner;

                if (S > 0.00000000000000000001f)
                {

                    // This is the cosine of the hue angle measured from red. The result is clamped
                    // to [-1, 1] before Acos so rounding can't produce NaN. For pure red alpha = 1
                    // and H = 0. For R=0, G=1, B=0 alpha = −0.5, so H = 120.
                    alpha = 0.5 * (diff_RG + diff_RB) / Math.Sqrt(diff_RG * diff_RG + diff_RB * diff_GB);
                    if (alpha <= -1.0)
                        H = 180;
                    else if (alpha >= 1.0)
                        H = 0;
                    else
                        H = 180.0 * Math.Acos(alpha) / Math.PI;
                    // Acos only covers 0–180 degrees, so when B exceeds G the angle is mirrored
                    // into 180–360.
                    if (diff_GB < 0)
                        H = 360 - H;
                }
                else
                {
                    H = 0;
                }
            }
            else
            {
                I = S = H = 0;
            }
        }

        public void HSI_RGB(double H, double S, double I, out double R, out double G, out double B)
        {
            double x, y, z;
            double alpha;
            double h1;

            h1 = H;
            // A hue outside 0–360 is treated as 0 instead of being wrapped.
            if ((h1 < 0) || (h1 > 360))
                h1 = 0;

            if (S > 0.00000000000000000001)
            {
                // Each 120° sector fixes one channel at I·(1−S) and derives a second from the
                // angle; the third makes R+G+B = 3I. 1.0471975511965976 is π/3. Example: H=0, S=1,
                // I=1/3 gives x = 1 + 1/cos(π/3) = 3, so R = 1, B = 0 and G = 0, the inverse of
                // the RGB_HSI example.
                if (h1 < 120)
                {
                    alpha = Math.PI * h1 / 180;
                    x = 1 + S * Math.Cos(alpha) / Math.Cos(1.0471975511965976 - alpha);
                    y = 1 - S;
                    B = I * y;
                    R = I * x;
                    G = 3 * I - B - R;
                }
                else
                {
                    if (h1 < 240)
                    {
                        alpha = Math.PI * (h1 - 120) / 180;
                        x = 1 + S * Math.Cos(alpha) / Math.Cos(1.0471975511965976 - alpha);
                        y = 1 - S;
                        R = I * y;
                        G = I * x;
                        B = 3 * I - R - G;
                    }
                    else
                    {
                        alpha = Math.PI * (h1 - 240) / 180;
                        x = 1 + S * Math.Cos(alpha) / Math.Cos(1.0471975511965976 - alpha);
                        z = 1 - S;
                        G = I * z;
                        B = I * x;
                        R = 3 * I - G - B;
                    };
                };
            }
            else
            {
                // Zero saturation returns a grey with all three channels equal to I.
                R = G = B = I;
            };
        }

        public void RGB_HSV(double R, double G, double B, out double H, out double S, out double V)
        {
            //Hilfsvariable:
            double min_val, max_val, mid_val;
            double zct, zacor, zacor1;

            // The branches sort the channels into max, mid and min. zct picks the base sector (1,
            // 3 or 5 in units of 60°), and zacor says whether the mid channel moves the hue down
            // or up from it.
            if (R >= G)
            {
                if (R >= B)
                {
                    if (G >= B)
                    {
                        zct = 1;
                        zacor = -1.0;
                        max_val = R;
                        min_val = B;
                        mid_val = G;
                    }
                    else
                    {
                        zct = 5;
                        zacor = 1;
                        max_val = R;
                        min_val = G;
                        mid_val = B;
                    }
                }
                else
                {
                    zct = 5;
                    zacor = -1.0;
                    max_val = B;
                    min_val = G;
                    mid_val = R;
                }
            }
            else
            {
                if (G >= B)
                {
                    if (R >= B)
                    {
                        zct = 1;
                        zacor = 1;
                        max_val = G;
                        min_val = B;
                        mid_val = R;
                    }
                    else
                    {
                        zct = 3;
                        zacor = -1.0;
                        max_val = G;
                        min_val = R;
                        mid_val = B;
                    }
                }
                else
                {
                    zct = 3;
                    zacor = 1;
                    max_val = B;
                    min_val = R;
                    mid_val = G;
                }
            }
            if (max_val > 0)
            {
                V = max_val;
                S = (max_val - min_val) / max_val;
                if (S > 0)
                {
                    // Example: R=1, G=0.5, B=0 lands in zct=1, zacor=−1 with zacor1 = 0.5, so H =
                    // 60·(1 − 0.5) = 30. R=1, G=0, B=0.5 gives zct=5, zacor=1, H = 330.
                    zacor1 = (max_val - mid_val) / (max_val - min_val);
                    H = 60 * (zct + zacor * (zacor1));
                    // Wraps a result of 360 or more back into the 0–360 range.
                    if (H >= 360.0) H = H - 360;
                }
                else
                    H = 0;
            }
            else
            {
                // A maximum of zero or less gives V = S = H = 0, which also avoids dividing by
                // max_val.
                V = S = H = 0;
            }
        }

        public void HSV_RGB(double H, double S, double V, out double R, out double G, out double B)
        {
            double v, p;
            double i;

            v = V;
            p = (1 - S) * v;
            // i is the hue in 60° sectors. H is not wrapped, so any i of 5 or more uses the last
            // sector's formula and a negative i uses the first. p = V·(1−S) is the lowest channel.
            i = H / 60;
            if (v > 0)
            {
                // S of zero or less makes v − p non-positive, and the result is a grey at V. A V
                // of zero or less gives black.
                if (v - p > 0)
                {
                    if (i < 3)
                    {
                        if (i < 2)
                        {
                            // Example: H=30, S=1, V=1 gives p=0, i=0.5, R=1, G = 1 − 0.5·1 = 0.5
                            // and B=0, the inverse of the RGB_HSV example.
                            if (i < 1)
                            {
                                R = v;
                                G = v - (1 - i) * (v - p);
                                B = p;
                            }
                            else
                            {
                                R = v - (i - 1) * (v - p);
                                G = v;
                                B = p;
                            };
                        }
                        else
                        {
                            R = p;
                            G = v;
                            B = v - (3 - i) * (v - p);
                        };
                    }
                    else
                    {
                        if (i < 5)
                        {
                            if (i < 4)
                            {
                                R = p;
                                G = v - (i - 3) * (v - p);
                                B = v;
                            }
                            else
                            {
                                R = v - (5 - i) * (v - p);
                                G = p;
                                B = v;
                            };
                        }
                        else
                        {
                            R = v;
                            G = p;
                            B = v - (i - 5) * (v - p);
                        };
                    };
                }
                else
                {
                    B = G = R = v;
                };
            }
            else
            {
                B = G = R = 0;
            };
        }

        public void kxky_WS(double kx, double ky, out double W, out double S)
        {
            InitXYZ2WSClass();
            // Creates the W/S helper on demand. The result depends on the reference white and
            // observer it currently holds.
            m_XYZ2WSClass.xy2WS(kx, ky, out W, out S);
        }

        public void WS_kxky(double W, double S, out double kx, out double ky)
        {
            InitXYZ2WSClass();
            // Inverse of kxky_WS through the same helper; LWS_XYZ relies on it.
            m_XYZ2WSClass.WS2xy(W, S, out kx, out ky);
        }

        public void CCTDUV_uv(double CCT, double DUV, out double ku, out double kv)
        {
            InitXYZ2CCTClass();
            // Uses the same helper call as LCCTDUV_XYZ, without converting on to XYZ.
            m_XYZ2CCTClass.CorColorTemp2kukv(CCT, DUV, out ku, out kv);
        }

        #endregion

    }
}

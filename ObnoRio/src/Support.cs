/*
 * Holds the shared enums that configure ObnoRio colour calculations: observer, standard
 * illuminant, interpolation and extrapolation mode, low-pass filter mode and MacAdam ellipse type.
 */
using System;

namespace ObnoRio
{
    public enum ObserverType : Int32
    {
        /// <summary>
        /// User is set to -1, so the next member, CIE1931_2deg, continues at 0 and the built-in
        /// observers take 0 to 6.
        /// </summary>
        User = -1,
        CIE1931_2deg,
        CIE1964_10deg,
        CIE2006_2deg,
        CIE2006_10deg,
        CIE2006_UP_2deg,
        CIE2006_TUIL_2deg,
        CIE2006_TUIL_10deg
    }

    public enum StandardIlluminantType : Int32
    {
        /// <summary>
        /// The explicit 0 makes StandardIlluminant_A the default, and the later illuminants follow
        /// as 1 through 12 in the order listed.
        /// </summary>
        StandardIlluminant_A = 0,
        StandardIlluminant_C,
        StandardIlluminant_D65,
        StandardIlluminant_D55,
        StandardIlluminant_D75,
        StandardIlluminant_E,
        StandardIlluminant_Xe,
        StandardIlluminant_BBR_1900K,
        StandardIlluminant_BBR_2360K,
        StandardIlluminant_D50,
        StandardIlluminant_F2,
        StandardIlluminant_F7,
        StandardIlluminant_F11
    }

    /// <summary>
    /// Interpolation and extrapolation modes of ChartSpectrum; Constant must stay the highest.
    /// </summary>
    public enum interExtraModes
    {
        Zero = 0,
        Linear = 1,
        Cubic = 2,
        Constant = 3
    }

    public enum lowPassModes
    {
        /// <summary>
        /// none is 0, so an unset lowPassModes field means no filtering.
        /// </summary>
        none = 0,
        InfiniteGaussian = 1,
        TruncatedParabolic = 2
    }

    public enum MacAdamEllipseType
    {
        Observed = 0,
        /// <summary>
        /// Calculated follows Observed and takes the value 1.
        /// </summary>
        Calculated
    }
}

/*
 * Declares the result codes that ObnoRio operations use to report success or a specific failure,
 * so callers can branch on a value instead of catching exceptions.
 */
namespace ObnoRio
{
    public enum ErrCode
    {
        /// <summary>
        /// Ok is the first member, so it takes the value 0 and is also the enum's default value.
        /// </summary>
        Ok,
        IsNull,
        DivisionByZero,
        /// <summary>
        /// Members have no explicit values and number upward from 0 in order, so inserting or
        /// reordering one shifts the value of every member after it.
        /// </summary>
        IllegalIndex,
        LittleYIsTooSmall,
        LittleXIsTooSmall,
        XYZIsOutOfLegalRange,
        IllegalRefColor,
        IllegalCallOfBaseClass,
        EmptySpectrumArray,
        StringIsNotADouble,
        SpectrumArrayTooSmall,
        IllegalObserver,
        IllegalXYZIndex,
        XYZToSmall,
        BadXYZInput,
        IllegalColorSpace,
        IllegalCountOfCoeffs,
        NotImplemented,
        IllegalWaveLength,
        IsNotValidColorTempCoord,
        IsNotValidColorTempDUV,
        DifferentArraySizes,
        IllegalUse,
        SpectrumIsEqualOrLessNull,
        CubicSplineInterpolation,
        IllegalExtrapolation,
        IllegalInterpolation,
        IllegalLowPassParam,
        LowPassWitdhTooSmall,
        IllegalMatrixOperation,
        IllegalStandardIlluminant,
        IllegalMacAdamEllipseType,
        ErrorOnMacAdamEllipseSpline,
        MacAdamEllipseNotInitialized,
        IllegalColorTemperature,
        /// <summary>
        /// SystemError is currently the last member and the highest value.
        /// </summary>
        SystemError
    }
}

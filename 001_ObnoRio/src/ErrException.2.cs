using System;


namespace ObnoRio
{
    /// <summary>
    /// The values start at 1 and run consecutively; MessageString relies on this to index its name
    /// table.
    /// </summary>
    public enum ErrCode
    {
        XYZIsOutOfLegalRange = 1,
        LittleXIsTooSmall,
        LittleYIsTooSmall,
        OutOfAreal,
        InterpolRefColorIsDefault,
        InterpolObserverIsDefault,
        IllegalRefColor,
        FileReadError,
        IllegalTemperatureOfColor,
        RelDistanceIsInvalid,
        IllegalIndex,
        DivisionByZero,
        ImaginaresErgebnis,
        IllegalColorDifferenceFormula,
        colordiff_ErrorAllocatingSpace,
        colordiff_ErrorBadSizeRGBSpace,
        colordiff_ErrorNotRGBSpace,
        IllegalObserver,
        IllegalCountOfCoeffs,
        SRGB_ErrorNotRGBSpace,
        ELUV_ErrorNotLUVSpace,
        CMTXYZ_LcalCalcIsNotSupported,
        LuminanceMustBePositive,     //Luminanz muß ein positiver Wert sein      
        OutOfLegalRange,
        DivisorTooSmall,
        CCTDUVCalcError,     //Fehler bei der Berechnung der CCT und DUV
        XYZCalcError,  //Unzulässiger Wert in den Funktionen XYZtoCorColorTemp und CorColorTemp2xy
        CRI_TestColorCalcError,
        IllegalColorCode,
        IllegalColorName

    };

    public class ErrException : Exception
    {
        public string sCodeStr;
        /// <summary>
        /// The table holds the enum names in enum order, looked up by code − 1, so a new ErrCode
        /// needs its name added at the same position. A null or empty extension leaves out the
        /// parenthesised part.
        /// </summary>
        public static string MessageString(int iErrorCode, string sErrMsgExt)
        {
            string[] strings1 = new string[] { "XYZIsOutOfLegalRange", "LittleXIsTooSmall", "LittleYIsTooSmall", "OutOfAreal", "InterpolRefColorIsDefault", "InterpolObserverIsDefault", "IllegalRefColor", "FileReadError", "IllegalTemperatureOfColor", "RelDistanceIsInvalid", "IllegalIndex", "DivisionByZero", "ImaginaresErgebnis", "IllegalColorDifferenceFormula", "colordiff_ErrorAllocatingSpace", "colordiff_ErrorBadSizeRGBSpace", "colordiff_ErrorNotRGBSpace", "IllegalObserver", "IllegalCountOfCoeffs", "SRGB_ErrorNotRGBSpace", "ELUV_ErrorNotLUVSpace", "CMTXYZ_LcalCalcIsNotSupported", "LuminanceMustBePositive", "OutOfLegalRange", "DivisorTooSmall", "CCTDUVCalcError", "XYZCalcError", "CRI_TestColorCalcError", "IllegalColorCode", "IllegalColorName" };
            if (string.IsNullOrEmpty(sErrMsgExt))
                return strings1[iErrorCode - 1];
            else
                return strings1[iErrorCode - 1] + " (" + sErrMsgExt + ")";
        }

        public string CodeStr()
        {
            return this.sCodeStr;
        }

        public ErrException(ErrCode enVal, string sMsg)
            : base(MessageString((int)enVal, sMsg), null)
        {
            // Holds the enum name, which for listed codes equals the table text without the
            // extension.
            this.sCodeStr = enVal.ToString();
        }

        public ErrException(ErrCode enVal, string sMsg, Exception e)
            : base(MessageString((int)enVal, sMsg), e)
        {
            this.sCodeStr = enVal.ToString();
        }
    }
}

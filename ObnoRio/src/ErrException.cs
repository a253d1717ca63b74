/*
 * Defines the library's exception, which carries an ErrCode and an optional comment. Its Message
 * is built once, in the base-constructor call, from the code's name, the comment and a formatted
 * list of the stack frames above the thrower. ErrCodeToString turns a code into text. Callers that
 * only hold an integer code, such as SpectrumEvaluationWrapper, reuse it as well. The static flag
 * s_bShowMsg is one value shared by every instance in the process.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace ObnoRio
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class ErrException:System.Exception
    {
        /// <summary>
        /// Code passed to the constructor. GetErrcode returns it unchanged and GetErrCodeString
        /// converts it to text.
        /// </summary>
        ErrCode m_ErrCode;
        /// <summary>
        /// Free text supplied by the thrower. An empty string means no detail, and BuildString then
        /// leaves it out of the message.
        /// </summary>
        string m_Comment;
        static bool s_bShowMsg = true;

        /// <summary>
        /// BuildString runs before this body, so Message already holds the code, the comment and
        /// the stack text. The comment defaults to the empty string and must not be null, because
        /// BuildString reads its Length.
        /// </summary>
        public ErrException(ErrCode ec, string comment ="")
            :base(BuildString(ec, comment))
        {
            m_ErrCode   = ec;
            m_Comment   = comment;
            sCodeStr    = ErrCodeToString(ec);
            s_bShowMsg  = false;

            if (s_bShowMsg)
            {
                DialogResult dlgres = MessageBox.Show(this.Message+ "\n\nMöchten Sie weiterhin diese Fehlermeldungen sehen ?", "ErrExeption von ObnoRio", MessageBoxButtons.YesNo);

                if (dlgres == DialogResult.No)
                    s_bShowMsg         = false;
            }
        }

        public ErrCode  GetErrcode  ()
        {
            return m_ErrCode;
        }

        /// <summary>
        /// Recomputes the text from the stored code on each call through the same switch that built
        /// the message.
        /// </summary>
        public string   GetErrCodeString    ()
        {
            return ErrCodeToString(m_ErrCode);
        }

        public string   GetComment      ()
        {
            return m_Comment;
        }

        /// <summary>
        /// Maps each listed code to text identical to its enum identifier, e.g.
        /// ErrCode.IllegalIndex gives "IllegalIndex". Any other value, including an integer cast to
        /// ErrCode that matches no case, yields "Unknown Error". A new ErrCode member needs its own
        /// case here or it is reported as unknown.
        /// </summary>
        public static string    ErrCodeToString  (ErrCode ec)
        {
            System.Text.StringBuilder str   = new System.Text.StringBuilder();

            switch (ec)
            {
                case ErrCode.Ok:
                  {
                     str.Append("Ok");
                  }
                  break;

                case ErrCode.IsNull:
                  {
                     str.Append("IsNull");
                  }
                  break;

                case ErrCode.DivisionByZero:
                  {
                     str.Append("DivisionByZero");
                  }
                  break;

                case ErrCode.IllegalIndex:
                  {
                     str.Append("IllegalIndex");
                  }
                  break;

                case ErrCode.LittleYIsTooSmall:
                  {
                     str.Append("LittleYIsTooSmall");
                  }
                  break;

                case ErrCode.LittleXIsTooSmall:
                  {
                     str.Append("LittleXIsTooSmall");
                  }
                  break;

                case ErrCode.XYZIsOutOfLegalRange:
                  {
                     str.Append("XYZIsOutOfLegalRange");
                  }
                  break;

                case ErrCode.IllegalRefColor:
                  {
                     str.Append("IllegalRefColor");
                  }
                  break;

                case ErrCode.IllegalCallOfBaseClass:
                  {
                     str.Append("IllegalCallOfBaseClass");
                  }
                  break;

                case ErrCode.EmptySpectrumArray:
                  {
                     str.Append("EmptySpectrumArray");
                  }
                  break;

                case ErrCode.StringIsNotADouble:
                  {
                     str.Append("StringIsNotADouble");
                  }
                  break;

                case ErrCode.SpectrumArrayTooSmall:
                  {
                     str.Append("SpectrumArrayTooSmall");
                  }
                  break;

                case ErrCode.IllegalObserver:
                  {
                     str.Append("IllegalObserver");
                  }
                  break;

                case ErrCode.IllegalXYZIndex:
                  {
                     str.Append("IllegalXYZIndex");
                  }
                  break;

                case ErrCode.XYZToSmall:
                  {
                     str.Append("XYZToSmall");
                  }
                  break;

                case ErrCode.BadXYZInput:
                  {
                     str.Append("BadXYZInput");
                  }
                  break;

                case ErrCode.IllegalColorSpace:
                  {
                     str.Append("IllegalColorSpace");
                  }
                  break;

                case ErrCode.IllegalCountOfCoeffs:
                  {
                     str.Append("IllegalCountOfCoeffs");
                  }
                  break;

                case ErrCode.NotImplemented:
                  {
                     str.Append("NotImplemented");
                  }
                  break;

                case ErrCode.IllegalWaveLength:
                  {
                     str.Append("IllegalWaveLength");
                  }
                  break;

                case ErrCode.IsNotValidColorTempCoord:
                  {
                     str.Append("IsNotValidColorTempCoord");
                  }
                  break;

                case ErrCode.IsNotValidColorTempDUV:
                  {
                     str.Append("IsNotValidColorTempDUV");
                  }
                  break;

                case ErrCode.DifferentArraySizes:
                  {
                     str.Append("DifferentArraySizes");
                  }
                  break;

                case ErrCode.IllegalUse:
                  {
                     str.Append("IllegalUse");
                  }
                  break;


                case ErrCode.SpectrumIsEqualOrLessNull:
                  {
                     str.Append("SpectrumIsEqualOrLessNull");
                  }
                  break;

                case ErrCode.CubicSplineInterpolation:
                  {
                     str.Append("CubicSplineInterpolation");
                  }
                  break;


                case ErrCode.IllegalExtrapolation:
                  {
                     str.Append("IllegalExtrapolation");
                  }
                  break;


                case ErrCode.IllegalInterpolation:
                  {
                     str.Append("IllegalInterpolation");
                  }
                  break;


                case ErrCode.IllegalLowPassParam:
                  {
                     str.Append("IllegalLowPassParam");
                  }
                  break;

                case ErrCode.LowPassWitdhTooSmall:
                  {
                     str.Append("LowPassWitdhTooSmall");
                  }
                  break;

                case ErrCode.IllegalMatrixOperation:
                  {
                     str.Append("IllegalMatrixOperation");
                  }
                  break;

                case ErrCode.IllegalStandardIlluminant:
                  {
                     str.Append("IllegalStandardIlluminant");
                  }
                  break;

                case ErrCode.IllegalMacAdamEllipseType:
                  {
                     str.Append("IllegalMacAdamEllipseType");
                  }
                  break;

                case ErrCode.ErrorOnMacAdamEllipseSpline:
                  {
                     str.Append("ErrorOnMacAdamEllipseSpline");
                  }
                  break;

                case ErrCode.MacAdamEllipseNotInitialized:
                  {
                     str.Append("MacAdamEllipseNotInitialized");
                  }
                  break;

                case ErrCode.IllegalColorTemperature:
                  {
                      str.Append("IllegalColorTemperature");
                  }
                  break;

                case ErrCode.SystemError:
                  {
                      str.Append("SystemError");
                  }
                  break;

                default:
                  {
                     str.Append("Unknown Error");
                  }
                  break;
            }

            return (str.ToString());
        }

        private static string   BuildString (ErrCode ec, string comment)
        {
            System.Text.StringBuilder str   = new System.Text.StringBuilder();

            str.Append(ErrCodeToString(ec));

            // With an empty comment the colon is skipped, giving "IllegalIndex," directly.
            if (comment.Length > 0)
            {
                str.Append(": ");
                str.Append(comment);
            }

            // The comma and newline separate the header from the first frame entry and are written
            // even when no frame follows.
            str.Append(",\n");

    // now we get informations about the actual stack ...

     // get stack frames ...
            System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(true);

            // Frame 0 is BuildString itself and frame 1 the ErrException constructor, so counting
            // starts at 2, the method that created the exception. i holds the total frame count
            // and c walks outward to the entry point.
            for (int i = st.FrameCount, c = 2; c < i; c++)
            {
                System.Diagnostics.StackFrame frame =st.GetFrame(c);
                // The StackTrace was created with file information requested. GetFileLineNumber
                // returns 0 when no debug symbols are available, which selects the shorter format
                // below.
                int line                            = frame.GetFileLineNumber();
                string fname                        = frame.GetFileName();
                System.Reflection.MethodBase mb     = frame.GetMethod();
                string funcname                     = mb.Name;
                System.Reflection.ParameterInfo[] pi= mb.GetParameters();

                // With symbols a frame reads "file - line N, Method"; without them it reads just
                // "Method".
                if (line > 0)
                    str.AppendFormat("{0} - line {1}, {2}", fname, line, funcname);
                else
                    str.AppendFormat("{0}", funcname); 

                // Parameters are listed as full type name and parameter name, separated by commas
                // without spaces, e.g. "(System.Double x,System.Double y)". A parameterless method
                // gets "()".
                if (pi.Length == 0)
                {
                    str.Append("()");
                }
                else
                {
                    str.Append("(");

                    int j= pi.Length;
                    for (int k = 0; k < j;k++)
                    {
                        System.Type t   = pi[k].ParameterType;

                        str.AppendFormat("{0} {1}", t.ToString(), pi[k].Name);

                        if (k < (j-1))
                            str.Append(",");
                    }

                    str.Append(")");                
                }

                // No separator is added after the last frame, so the message ends without a
                // trailing comma.
                if (c < (i-1))
                    str.Append(",\n");
            }

            return str.ToString();
        }

    }
}

/*
 * Gives fixed lookups for two sets of colour reference choices, each identified by a type enum,
 * and exposes them to COM through auto-dual class interfaces. StandardIlluminant keeps one
 * selected type in m_Type, which a constructor, SetType or SetTypeByIndex sets, and it returns a
 * tristimulus triple, a name and a spectrum for that type. Observer holds no state and only maps
 * indices to observer types and types to display names. Integer indices go through TypeByIndex
 * first and then through the type-keyed switches. An index without a case and a type without a
 * case both end in an ErrException with IllegalIndex.
 */
using System;
using System.Runtime.InteropServices;

namespace ObnoRio
{
	/// <summary>
	/// The dual class interface generated for COM carries only instance members, and the s-prefixed
	/// instance methods below reach the static lookups from there.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class StandardIlluminant
	{
		/// <summary>
		/// This is the selected type that every instance lookup reads, and it stays D65 unless a
		/// constructor or setter chooses another.
		/// </summary>
		private StandardIlluminantType m_Type;
		public StandardIlluminant()
		{
			m_Type=StandardIlluminantType.StandardIlluminant_D65;
		}
		public StandardIlluminant(StandardIlluminantType type)
		{
			m_Type=type;
		}
		public void SetType(StandardIlluminantType type)
		{
			m_Type=type;
		}
		/// <summary>
		/// The index is resolved through TypeByIndex first, so 2 selects D65, while 13 or -1 throws
		/// before m_Type is changed.
		/// </summary>
		public void SetTypeByIndex(int idx)
		{
			SetType(TypeByIndex(idx));
		}
		/// <summary>
		/// Writes the fixed triple for the selected type, and Y is 100 in every case. An enum value
		/// with no case here reaches default and throws IllegalIndex.
		/// </summary>
		public void XYZ(out double X,out double Y,out double Z)
		{
			X=Y=Z=0.0;
			switch(m_Type)
			{
				case StandardIlluminantType.StandardIlluminant_A:
					X=109.850; Y=100.000; Z=35.580;
					break;
				case StandardIlluminantType.StandardIlluminant_C:
					X=98.070; Y=100.000; Z=118.220;
					break;
				case StandardIlluminantType.StandardIlluminant_D65:
					X=95.040; Y=100.000; Z=108.880;
					break;
				case StandardIlluminantType.StandardIlluminant_D55:
					X=95.670; Y=100.000; Z=92.150;
					break;
				case StandardIlluminantType.StandardIlluminant_D75:
					X=94.960; Y=100.000; Z=122.620;
					break;
				case StandardIlluminantType.StandardIlluminant_E:
					X=100.000; Y=100.000; Z=100.000;
					break;
				case StandardIlluminantType.StandardIlluminant_Xe:
					X=100.110; Y=100.000; Z=113.940;
					break;
				case StandardIlluminantType.StandardIlluminant_BBR_1900K:
					X=130.730; Y=100.000; Z=12.430;
					break;
				case StandardIlluminantType.StandardIlluminant_BBR_2360K:
					X=118.040f; Y=100.000; Z=22.960;
					break;
				case StandardIlluminantType.StandardIlluminant_D50:
					X=96.420; Y=100.000; Z=82.510;
					break;
				case StandardIlluminantType.StandardIlluminant_F2:
					X=99.190; Y=100.000; Z=67.390;
					break;
				case StandardIlluminantType.StandardIlluminant_F7:
					X=95.040; Y=100.000; Z=108.750;
					break;
				case StandardIlluminantType.StandardIlluminant_F11:
					X=100.960; Y=100.000; Z=64.350;
					break;
				default:
					throw new ErrException(ErrCode.IllegalIndex,"");
			}
		}
		/// <summary>
		/// Fills a new three-element array by passing its elements as out arguments, so D65 yields
		/// {95.04, 100, 108.88}.
		/// </summary>
		public double[] XYZVector()
		{
			double[] res=new double[3];
			XYZ(out res[0],out res[1],out res[2]);
			return res;
		}
		public string Name()
		{
			return NameByType(m_Type);
		}
		/// <summary>
		/// Builds a ChartSpectrum from the sample array, start and step that Intern supplies for
		/// the selected type, and labels it with Name(). It then sets extrapolation to Linear and
		/// interpolation to Cubic, passing both as int mode values.
		/// </summary>
		public Spectrum Spectrum()
		{
			ChartSpectrum spc=new ChartSpectrum(Intern.StandardIlluminantArray(m_Type),Intern.StandardIlluminantStart(m_Type),Intern.StandardIlluminantStep(m_Type),Name());
			spc.SetExtrapolation((int)interExtraModes.Linear);spc.SetInterpolation((int)interExtraModes.Cubic);
			return spc;
		}
		/// <summary>
		/// This is the count of selectable illuminants, which matches the indices 0 to 12 that
		/// TypeByIndex accepts.
		/// </summary>
		public static Int32 Number()
		{
			return 13;
		}
		/// <summary>
		/// Instance copy of Number for COM clients; it returns its own literal instead of calling
		/// Number.
		/// </summary>
		public Int32 sNumber()
		{
			return 13;
		}
		/// <summary>
		/// Returns short labels with no spaces, and BBR_1900K keeps its underscore.
		/// </summary>
		public static string NameByType(StandardIlluminantType type)
		{
			switch(type)
			{
				case StandardIlluminantType.StandardIlluminant_A:
					return "A";
				case StandardIlluminantType.StandardIlluminant_C:
					return "C";
				case StandardIlluminantType.StandardIlluminant_D65:
					return "D65";
				case StandardIlluminantType.StandardIlluminant_D55:
					return "D55";
				case StandardIlluminantType.StandardIlluminant_D75:
					return "D75";
				case StandardIlluminantType.StandardIlluminant_E:
					return "E";
				case StandardIlluminantType.StandardIlluminant_Xe:
					return "Xe";
				case StandardIlluminantType.StandardIlluminant_BBR_1900K:
					return "BBR_1900K";
				case StandardIlluminantType.StandardIlluminant_BBR_2360K:
					return "BBR_2360K";
				case StandardIlluminantType.StandardIlluminant_D50:
					return "D50";
				case StandardIlluminantType.StandardIlluminant_F2:
					return "F2";
				case StandardIlluminantType.StandardIlluminant_F7:
					return "F7";
				case StandardIlluminantType.StandardIlluminant_F11:
					return "F11";
			}
			throw new ErrException(ErrCode.IllegalIndex,"");
		}
		public string sNameByType(StandardIlluminantType type)
		{
			return NameByType(type);
		}
		public static string NameByIndex(int idx)
		{
			return NameByType(TypeByIndex(idx));
		}
		public string sNameByIndex(int idx)
		{
			return NameByIndex(idx);
		}
		/// <summary>
		/// The order of indices is set by this switch and not by the numeric values of the enum, so
		/// 0 is A, 9 is D50 and 12 is F11, and any other index throws.
		/// </summary>
		public static StandardIlluminantType TypeByIndex(int idx)
		{
			switch(idx)
			{
				case 0:
					return StandardIlluminantType.StandardIlluminant_A;
				case 1:
					return StandardIlluminantType.StandardIlluminant_C;
				case 2:
					return StandardIlluminantType.StandardIlluminant_D65;
				case 3:
					return StandardIlluminantType.StandardIlluminant_D55;
				case 4:
					return StandardIlluminantType.StandardIlluminant_D75;
				case 5:
					return StandardIlluminantType.StandardIlluminant_E;
				case 6:
					return StandardIlluminantType.StandardIlluminant_Xe;
				case 7:
					return StandardIlluminantType.StandardIlluminant_BBR_1900K;
				case 8:
					return StandardIlluminantType.StandardIlluminant_BBR_2360K;
				case 9:
					return StandardIlluminantType.StandardIlluminant_D50;
				case 10:
					return StandardIlluminantType.StandardIlluminant_F2;
				case 11:
					return StandardIlluminantType.StandardIlluminant_F7;
				case 12:
					return StandardIlluminantType.StandardIlluminant_F11;
			}
			throw new ErrException(ErrCode.IllegalIndex,"");
		}
	}

	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Observer
	{
		/// <summary>
		/// This is the count of observer types, which equals the indices 0 to 6 that TypeByIndex
		/// accepts, and sNumber returns it by calling this method.
		/// </summary>
		public static Int32 Number()
		{
			return 7;
		}
		public Int32 sNumber()
		{
			return Number();
		}
		public static ObserverType TypeByIndex(int idx)
		{
			switch(idx)
			{
				case 0:
					return ObserverType.CIE1931_2deg;
				case 1:
					return ObserverType.CIE1964_10deg;
				case 2:
					return ObserverType.CIE2006_2deg;
				case 3:
					return ObserverType.CIE2006_10deg;
				case 4:
					return ObserverType.CIE2006_UP_2deg;
				case 5:
					return ObserverType.CIE2006_TUIL_2deg;
				case 6:
					return ObserverType.CIE2006_TUIL_10deg;
			}
			throw new ErrException(ErrCode.IllegalIndex,"");
		}
		public ObserverType sTypeByIndex(int idx)
		{
			return TypeByIndex(idx);
		}
		/// <summary>
		/// Display names contain spaces and a degree sign, so CIE2006_UP_2deg becomes "CIE2006 UP
		/// 2°".
		/// </summary>
		public static string NameByType(ObserverType type)
		{
			switch(type)
			{
			case ObserverType.CIE1931_2deg:
				return "CIE1931 2°";
			case ObserverType.CIE1964_10deg:
				return "CIE1964 10°";
			case ObserverType.CIE2006_2deg:
				return "CIE2006 2°";
			case ObserverType.CIE2006_10deg:
				return "CIE2006 10°";
			case ObserverType.CIE2006_UP_2deg:
				return "CIE2006 UP 2°";
			case ObserverType.CIE2006_TUIL_2deg:
				return "CIE2006 TUIL 2°";
			case ObserverType.CIE2006_TUIL_10deg:
				return "CIE2006 TUIL 10°";
			}
			throw new ErrException(ErrCode.IllegalIndex,"");
		}
		public string sNameByType(ObserverType type)
		{
			return NameByType(type);
		}
		/// <summary>
		/// Looks up the name in two steps: 5 maps to CIE2006_TUIL_2deg and then to "CIE2006 TUIL
		/// 2°". An index outside 0 to 6 throws in TypeByIndex before any name is looked up.
		/// </summary>
		public static string NameByIndex(int idx)
		{
			return NameByType(TypeByIndex(idx));
		}
		public string sNameByIndex(int idx)
		{
			return NameByIndex(idx);
		}
	};
}

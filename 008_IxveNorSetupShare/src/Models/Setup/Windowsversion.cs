/*
 * Describes Windows version requirements as one minimum check plus a list of exception checks.
 * Each check compares major, minor and build with its own operator.
 */
using LiteDB;
using IxveNor.Setup.Share.Interfaces;
using IxveNor.Setup.Share.Interfaces.Builder;

namespace IxveNor.Setup.Share.Models.Setup
{
	public class Windowsversion
	{
		public Versionspruefung Mindestversion { get; set; } = new Versionspruefung();

		/// <summary>
		/// Both members start non-null, and the exception list starts empty.
		/// </summary>
		public System.Collections.Generic.List<Versionspruefung> Versionsausnahmen { get; set; } = new System.Collections.Generic.List<Versionspruefung>();
		public Windowsversion(){}
	}

	public class Versionspruefung
	{
		/// <summary>
		/// Each part starts at -1 with GreaterThanOrEqual as its operator. The evaluation happens
		/// outside this class.
		/// </summary>
		public short Major { get; set; } = -1;

		public short Minor { get; set; } = -1;

		public short Build { get; set; } = -1;

		public CompareOperator MajorCompareOperator { get; set; } = CompareOperator.GreaterThanOrEqual;

		public CompareOperator MinorCompareOperator { get; set; } = CompareOperator.GreaterThanOrEqual;

		public CompareOperator BuildCompareOperator { get; set; } = CompareOperator.GreaterThanOrEqual;
		public Versionspruefung(){}
	}
}

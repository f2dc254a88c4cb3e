namespace IxveNor.Setup.Models.Installation
{
	/// <summary>
	/// Interne Darstellung eines Prozesses der eine Datei blockiert.
	/// </summary>
	public class BlockingProcess
	{
		/// <summary>
		/// Name des Programmes mit Endung.
		/// </summary>
		public string ProcessName { get; set; }
		
		/// <summary>
		/// Prozess-Id.
		/// </summary>
		public int ProcessId { get; set; }
	}
}

/*
 * Holds one named icon with its image data as a Base64 string.
 */
namespace IxveNor.Setup.Models
{
	public class Icon
	{
		public Icon()
		{
		}

		public Icon(string name, string base64String)
		{
			Name = name;
			Base64String = base64String;
		}

		public string Name { get; set; }

		public string Base64String { get; set; }
	}
}

/*
 * An empty model with only a parameterless constructor and no data.
 */
using Newtonsoft.Json.Linq;
using IxveNor.Setup.Share.Helper;
using IxveNor.Setup.Share.Models.Helper;
using IxveNor.Setup.Share.Models.Setup.Kontakt;

namespace IxveNor.Setup.Share.Models.Setup
{
	public class SprachenModel
	{
		public SprachenModel()
		{

		}
	}
}

/*
 * Holds one registry value's key, root, name, type and object-typed value as plain settable
 * properties.
 */
namespace IxveNor.Setup.Models.Setup
{
	public class RegistryKeyBackup
	{
		public string Key { get; set; }
		public string Root { get; set; }
		public object Value { get; set; }
		public string Name { get; set; }
		public string Type { get; set; }
	}
}

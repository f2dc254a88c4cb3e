/*
 * Mutable description of one setup type choice, with its icon given as a string and a command that
 * selects it.
 */
using System.Windows.Input;

namespace IxveNor.Setup.Controls.Interfaces
{
	public interface ISetupType
	{
		string Icon { get; set; }
		string Name { get; set; }
		string Description { get; set; }
		string AdditionalDescription { get; set; }
		ICommand SelectSetupTypeCommand { get; set; }
		bool IsLastType { get; set; }
	}
}

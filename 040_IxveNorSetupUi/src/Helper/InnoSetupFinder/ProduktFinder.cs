/*
 * Picks one of two finder variants; members take default values 0 and 1.
 */
namespace IxveNor.Setup.Ui.Helper.InnoSetupFinder
{
	public enum ProduktFinder
	{
		GlobalResDllProdukteFinder, 
		PlantafelFinder,
	}
}

/*
 * Three countries, each tagged with an EnumMapper attribute that pairs a two-letter Value code
 * with a Text name.
 */
using IxveNor.EnumMapping;

namespace IxveNor.Abstractions
{
    public enum FunktionsLand
    {
        [EnumMapper(Value = "CH", Text = "Schweiz")] Schweiz = 0,
        [EnumMapper(Value = "DE", Text = "Deutschland")] Deutschland = 1,
        [EnumMapper(Value = "AT", Text = "Österreich")] Oesterreich = 2
    }
}

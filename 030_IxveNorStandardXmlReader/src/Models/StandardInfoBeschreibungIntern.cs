/*
 * Gives a list of description lines its own type name, adding nothing.
 */
using System.Collections.Generic;

namespace IxveNor.StandardXmlReader.Models
{
    public class StandardInfoBeschreibungIntern : List<StandardInfoBeschreibungZeile>
    { }
}

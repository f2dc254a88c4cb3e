/*
 * Gives a list of Index entries its own type name, adding no members.
 */
using System.Collections.Generic;

namespace IxveNor.StandardXmlReader.Models
{
    public class Indizes : List<Index>
    { }
}

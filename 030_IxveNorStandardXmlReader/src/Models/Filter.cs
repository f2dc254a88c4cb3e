/*
 * A list of field/value pairs that adds no members of its own.
 */
using System.Collections.Generic;

namespace IxveNor.StandardXmlReader.Models
{
    public class Filter : List<FeldWertPaar>
    {
    }
}

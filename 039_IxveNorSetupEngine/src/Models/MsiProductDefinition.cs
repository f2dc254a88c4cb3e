/*
 * One MSI product entry read from the embedded JSON: an instance number and its product codes.
 */
using System;
using System.Collections.Generic;

namespace IxveNor.Setup.Engine.Models
{
    [Serializable]
    public class MsiProductDefinition
    {
        /// <summary>
        /// Base 0
        /// </summary>
        public int Instanz { get; set; }

        public List<Guid> ProductCodes { get; set; }
    }
}

/*
 * Supplies the current time as a DateTimeOffset, which carries its UTC offset.
 */
using System;

namespace IxveNor.Abstractions
{
    public interface ICurrentTimestampProvider
    {
        DateTimeOffset CurrentTimestamp { get; }
    }
}

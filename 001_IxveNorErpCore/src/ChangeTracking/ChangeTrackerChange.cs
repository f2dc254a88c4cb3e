/*
 * Abstract record of one reported change: a name, a value and a parent, set only within this
 * assembly.
 */
using System.Diagnostics;

namespace IxveNor.Erp.Core.ChangeTracking
{
    [DebuggerDisplay("{Name} = {Value}")]
    public abstract class ChangeTrackerChange
    {
        public object Value { get; internal set; }
        public string Name { get; internal set; }
        public object Parent { get; internal set; }
    }
}

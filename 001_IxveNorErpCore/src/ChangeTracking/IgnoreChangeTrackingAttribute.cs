/*
 * Marks a property that ChangeTracker.DetectChange leaves untracked while still raising
 * PropertyChanged.
 */
using System;

namespace IxveNor.Erp.Core.ChangeTracking
{
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreChangeTrackingAttribute : Attribute
    {
    }
}

using System;

namespace JalraLia.NET.Common.Properties
{
    /// <summary>
    /// Marks the method that raises PropertyChanged of an INotifyPropertyChanged type; code
    /// analysis tools read it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}

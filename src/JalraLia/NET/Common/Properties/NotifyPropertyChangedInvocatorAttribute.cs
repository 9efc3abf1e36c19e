using System;

namespace JalraLia.NET.Common.Properties
{
    /// <summary>
    /// Marks the method that raises PropertyChanged of an INotifyPropertyChanged type; code
    /// analysis tools read it. ParameterName names the argument that carries the property name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
        public NotifyPropertyChangedInvocatorAttribute()
        {
        }

        public NotifyPropertyChangedInvocatorAttribute(string parameterName)
        {
            ParameterName = parameterName;
        }

        public string ParameterName { get; private set; }
    }
}

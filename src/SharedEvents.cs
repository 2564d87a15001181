using System;

namespace App
{
    /// <summary>Window messages a window procedure receives.</summary>
    internal enum WindowMessage : uint
    {
        Null = 0x0000
    }

    /// <summary>Carries the payload of a ChangeHandler notification.</summary>
    public sealed class ParameterEventArgs : EventArgs
    {
        public ParameterEventArgs(object parameter)
        {
            Parameter = parameter;
        }

        public object Parameter { get; }
    }
}

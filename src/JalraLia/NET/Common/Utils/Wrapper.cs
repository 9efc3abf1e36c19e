namespace JalraLia.NET.Common.Utils
{
    /// <summary>
    /// Holds a value by reference, so several owners share it and see when one of them replaces
    /// it.
    /// </summary>
    public class Wrapper<T>
    {
        public T Value;

        public Wrapper(T value)
        {
            Value = value;
        }
    }
}

namespace VellaLix.Utils.Common
{
    /// <summary>
    /// Carries a value out of an action run on another thread (see Handler.sendAction).
    /// </summary>
    public class ResultWrapper<T>
    {
        public T result;
    }
}

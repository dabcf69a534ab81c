namespace ZENSAVIK.Common.Injection
{
    /// <summary>
    /// Resolves the instance bound to a type.
    /// </summary>
    public interface ITypeResolver
    {
        T Get<T>();
    }
}

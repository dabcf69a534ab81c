using Ninject;

namespace ZENSAVIK.Common.Injection
{
    /// <summary>
    /// Dependency injection resolver using Ninject.
    /// </summary>
    public sealed class NinjectTypeResolver : ITypeResolver
    {
        private readonly IKernel _kernel;

        /// <summary>
        /// Initializes a new instance of the <see cref="NinjectTypeResolver"/> class.
        /// </summary>
        /// <param name="kernel">Custom kernel instance.</param>
        public NinjectTypeResolver(IKernel kernel)
        {
            // A null kernel is rejected at construction, so Get never has to check for it.
            Validator.NotNull(kernel, "kernel");
            _kernel = kernel;
        }

        /// <summary>
        /// Gets a instance corresponding to the <typeparam name="T"/>.
        /// </summary>
        /// <typeparam name="T">Type instance.</typeparam>
        /// <returns>Instance of type T.</returns>
        public T Get<T>()
        {
            // Bindings and lifetimes come from the kernel; Ninject throws ActivationException when
            // T cannot be resolved.
            return _kernel.Get<T>();
        }
    }
}

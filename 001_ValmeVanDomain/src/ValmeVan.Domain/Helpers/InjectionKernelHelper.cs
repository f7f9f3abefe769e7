/*
 * Holds one Ninject kernel, built with the NInjectBindingService bindings before first use, and
 * resolves services from it through Get<T>.
 */
using Ninject;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Helpers
{
    public class InjectionKernelHelper
    {
        public static IKernel Kernel;

        static InjectionKernelHelper()
        {
            Kernel = new StandardKernel(new NInjectBindingService());
        }

        public static T Get<T>()
        {
            return Kernel.Get<T>();
        }
    }
}

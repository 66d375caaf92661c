// Stand-in for Prism's ServiceLocatorExtensions (namespace CommonServiceLocator): TryResolve on the service locator.
namespace CommonServiceLocator
{
    public static class ServiceLocatorExtensions
    {
        /// <summary>
        /// The registered instance of T, or null when the locator cannot make one.
        /// </summary>
        public static T TryResolve<T>(this IServiceLocator locator) where T : class
        {
            try
            {
                return locator.GetInstance<T>();
            }
            catch (ActivationException)
            {
                return null;
            }
        }
    }
}

// The tests share one database: run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace UnionMallSync.Tests
{
    internal static class TestSetup
    {
        /// <summary>
        /// In the test host's AppDomain, Mono's System.Web reads its encoder from the web configuration
        /// on first use (as if under ASP.NET), and ConfigurationManager loses app.config from then on.
        /// The program runs in the default AppDomain, where that doesn't happen; the tests set the
        /// encoder first.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            System.Web.Util.HttpEncoder.Current = new System.Web.Util.HttpEncoder();
        }
    }
}

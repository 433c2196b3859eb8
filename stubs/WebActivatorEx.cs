// Stand-in for WebActivatorEx (not served here): [assembly: WebActivatorEx.PreApplicationStartMethod(type, "Method")]
// runs the named static method before Application_Start. ASP.NET itself is told (through
// System.Web.PreApplicationStartMethod) to call ActivationManager.Run, which calls every such method
// declared on this assembly. Own small code, written from the portal's callers.
using System;
using System.Linq;
using System.Reflection;

[assembly: System.Web.PreApplicationStartMethod(typeof(WebActivatorEx.ActivationManager), "Run")]

namespace WebActivatorEx
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class PreApplicationStartMethodAttribute : Attribute
    {
        public PreApplicationStartMethodAttribute(Type type, string methodName)
        {
            Type = type;
            MethodName = methodName;
        }

        public Type Type { get; private set; }
        public string MethodName { get; private set; }
        /// <summary>Lower values run first.</summary>
        public int Order { get; set; }

        public void InvokeMethod()
        {
            MethodInfo method = Type.GetMethod(MethodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method == null)
                throw new InvalidOperationException("WebActivatorEx: no static parameterless method " + Type.FullName + "." + MethodName);
            try
            {
                method.Invoke(null, null);
            }
            catch (TargetInvocationException ex) when (ex.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
        }
    }

    public static class ActivationManager
    {
        private static readonly object Sync = new object();
        private static bool _ran;

        /// <summary>Called by ASP.NET before the application starts; runs each start method once.</summary>
        public static void Run()
        {
            lock (Sync)
            {
                if (_ran) return;
                _ran = true;
                var attributes = typeof(ActivationManager).Assembly
                    .GetCustomAttributes(typeof(PreApplicationStartMethodAttribute), false)
                    .Cast<PreApplicationStartMethodAttribute>()
                    .OrderBy(a => a.Order);
                foreach (var attribute in attributes) attribute.InvokeMethod();
            }
        }
    }
}

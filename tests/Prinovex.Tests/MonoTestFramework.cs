using System;
using System.Reflection;
using System.Reflection.Emit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("Prinovex.Tests.MonoTestFramework", "Prinovex.Tests")]

namespace Prinovex.Tests
{
    /// <summary>
    /// xunit's framework, started after one step: Prinovex.exe carries WPF's ThemeInfo attribute,
    /// which DataContract (JsonEx) reads with the other assembly attributes, and Mono has no
    /// PresentationFramework. A dynamic one holding only that attribute is handed over before any
    /// test runs, since Mono remembers a reference that failed once.
    /// </summary>
    public class MonoTestFramework : XunitTestFramework
    {
        static Assembly _presentation_framework;

        public MonoTestFramework(IMessageSink message_sink) : base(message_sink)
        {
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                if (!e.Name.StartsWith("PresentationFramework,"))
                {
                    return null;
                }
                lock (typeof(MonoTestFramework))
                {
                    return _presentation_framework ?? (_presentation_framework = presentationFramework());
                }
            };
        }

        static Assembly presentationFramework()
        {
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
            var module = assembly.DefineDynamicModule("PresentationFramework");
            var location = module.DefineEnum("System.Windows.ResourceDictionaryLocation", TypeAttributes.Public, typeof(int)).CreateType();
            var attribute = module.DefineType("System.Windows.ThemeInfoAttribute", TypeAttributes.Public, typeof(Attribute));
            var il = attribute.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { location, location }).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(Attribute).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null));
            il.Emit(OpCodes.Ret);
            attribute.CreateType();
            return assembly;
        }
    }
}

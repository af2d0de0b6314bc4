using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Runs a test body in a fresh load of the game, the stand-ins and the host, with its own data folder,
    /// so that no static of one test's game reaches the next. The body may capture plain values only.
    /// </summary>
    public static class Fresh
    {
        private static readonly string[] _own = { "Game", "Stubs", "Host", "Game.Tests" };

        public static void Run(Action body)
        {
            Run(Device(), body);
        }

        /// <summary>A new data folder, which several fresh loads of the game may share, as one device does between starts.</summary>
        public static string Device()
        {
            string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            return data;
        }

        /// <summary>Runs a body in a fresh load of the game on the data folder of <paramref name="device"/>.</summary>
        public static void Run(string device, Action body)
        {
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", device);
            var context = new FreshContext();
            try
            {
                Assembly tests = context.LoadFromAssemblyName(typeof(Fresh).Assembly.GetName());
                var method = (MethodInfo)tests.ManifestModule.ResolveMethod(body.Method.MetadataToken);
                object target = null;
                if (!method.IsStatic)
                {
                    target = RuntimeHelpers.GetUninitializedObject(method.DeclaringType);
                    foreach (FieldInfo field in body.Target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    {
                        object value = field.GetValue(body.Target);
                        if (value != null && !(value is string) && !value.GetType().IsPrimitive && !value.GetType().IsEnum)
                        {
                            throw new ArgumentException("A fresh test body may capture plain values only: " + field.Name);
                        }
                        method.DeclaringType.GetField(field.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
                    }
                }
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                context.Unload();
            }
        }

        private class FreshContext : AssemblyLoadContext
        {
            public FreshContext() : base("fresh game", true) { }

            protected override Assembly Load(AssemblyName name)
            {
                if (Array.IndexOf(_own, name.Name) < 0)
                {
                    return null;
                }
                return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
            }
        }
    }
}

/*
 * Registers a resolver so that dependency assemblies the runtime cannot find are loaded from
 * resources embedded in the executing assembly. The handler is attached in the constructor, so it
 * is in place before any such dependency is first needed.
 */
using System;
using System.Windows;

namespace digiMix18
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            AppDomain.CurrentDomain.AssemblyResolve += OnResolveAssembly;
        }

        private static System.Reflection.Assembly OnResolveAssembly(object sender, ResolveEventArgs args)
        {
            System.Reflection.Assembly thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.Reflection.AssemblyName assemblyName = new System.Reflection.AssemblyName(args.Name);
            var dllName = assemblyName.Name + ".dll";
            // Culture-specific satellite assemblies are looked up under a culture prefix, for
            // example "fr-FR\Name.dll" instead of "Name.dll".
            if (!assemblyName.CultureInfo.Equals(System.Globalization.CultureInfo.InvariantCulture))
            {
                dllName = $"{assemblyName.CultureInfo}\\{dllName}";
            }
            using (var stream = thisAssembly.GetManifestResourceStream(dllName))
            {
                // Returning null tells the runtime this handler has no match, and normal probing
                // continues.
                if (stream == null) return null;
                var assemblyData = new byte[stream.Length];
                stream.Read(assemblyData, 0, assemblyData.Length);
                return System.Reflection.Assembly.Load(assemblyData);
            }
        }
    }
}

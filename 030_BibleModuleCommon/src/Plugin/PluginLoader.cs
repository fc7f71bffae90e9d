using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Bible.Common.Actions;

namespace Bible.Module.Common.Plugin
{
    /// <summary>
    /// Finds plug-ins in the assemblies of a folder.
    /// </summary>
    public class PluginLoader
    {
        /// <summary>
        /// Loads every assembly (*.dll) in the folder and returns one new instance of each public,
        /// non-abstract class that implements the interface or derives from the class passed, and
        /// has a public parameterless constructor. The passed class itself is never created, so a
        /// concrete base class can be passed. A file that is no .NET assembly, or that fails to
        /// load, is skipped; a class whose constructor throws is reported and skipped.
        /// </summary>
        public ArrayList FindPlugins(Type typeOrInterface, string folder)
        {
            ArrayList plugins = new ArrayList();

            foreach (string file in Directory.GetFiles(folder, "*.dll"))
            {
                Assembly assembly = LoadAssembly(file);
                if (assembly == null)
                    continue;

                foreach (Type type in GetTypes(assembly))
                {
                    if (IsPlugin(type, typeOrInterface))
                    {
                        try
                        {
                            plugins.Add(Activator.CreateInstance(type));
                        }
                        catch (Exception ex)
                        {
                            MessengerInfoMessage.SendExceptionMessage(this, String.Format("Failed to create plug-in {0}", type.FullName), ex.InnerException ?? ex);
                        }
                    }
                }
            }

            return plugins;
        }

        /// <summary>
        /// An assembly that is already loaded (the host's own references, this assembly) is used
        /// as it is, never loaded a second time, so the types found are the host's types and the
        /// host's casts work on the instances.
        /// </summary>
        private static Assembly LoadAssembly(string file)
        {
            AssemblyName name;
            try
            {
                name = AssemblyName.GetAssemblyName(file);
            }
            catch
            {
                // Not a .NET assembly (e.g. a native library)
                return null;
            }

            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (String.Equals(loaded.GetName().Name, name.Name, StringComparison.OrdinalIgnoreCase))
                    return loaded;
            }

            try
            {
                return Assembly.LoadFrom(file);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The types that could be loaded; those that need a missing dependency are left out.
        /// </summary>
        private static IEnumerable<Type> GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                List<Type> types = new List<Type>();
                foreach (Type type in ex.Types)
                {
                    if (type != null)
                        types.Add(type);
                }
                return types;
            }
            catch
            {
                return new Type[0];
            }
        }

        private static bool IsPlugin(Type type, Type typeOrInterface)
        {
            return type.IsClass
                   && type.IsVisible
                   && !type.IsAbstract
                   && !type.ContainsGenericParameters
                   && type != typeOrInterface
                   && typeOrInterface.IsAssignableFrom(type)
                   && type.GetConstructor(Type.EmptyTypes) != null;
        }
    }
}

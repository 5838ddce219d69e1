/*
 * Loads an assembly from a file and builds an instance of a named type through the
 * dependency-injection helper, cast to T. The path gets the Prefix environment variable in front
 * when that is set, is joined to the application base directory when relative, and must exist
 * before loading. Constructor arguments not given in parameters are resolved from the service
 * provider, and every construction or cast failure comes back as a TypeInitializationException.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Reflection;

namespace EVBERO.Utilities
{
    public class Reflection
    {
        /// <summary>
        /// Load an assembly and create an instance of the named class.
        /// </summary>
        /// <param name="assemblyPath">DLL path with * or absolute.</param>
        /// <param name="className">FULL CLASS NAME.</param>
        /// <param name="serviceProvider">Service provider used to resolve constructor dependencies.</param>
        /// <param name="parameters">OPTIONAL CONSTRUCTOR PARAMETERS.</param>
        /// <returns>The created instance.</returns>
        public static T GetInstance<T>(string assemblyPath, string className, IServiceProvider serviceProvider, object[] parameters= null)
        {
            // The prefix is added before validation and before the rooted check, so Prefix
            // "plugins/" with "a.dll" becomes "plugins/a.dll" under the base directory, and a
            // rooted prefix makes the whole path rooted.
            var Prefix = Environment.GetEnvironmentVariable("Prefix");

            if (!String.IsNullOrEmpty(Prefix))
                assemblyPath = Prefix + assemblyPath;

            #region arg

            if (String.IsNullOrWhiteSpace(className)) throw new ArgumentNullException("className");
            if (String.IsNullOrWhiteSpace(assemblyPath)) throw new ArgumentNullException("assemblyPath");

            #endregion

            if (!System.IO.Path.IsPathRooted(assemblyPath))
            {
                assemblyPath = GetFullPath(assemblyPath);
            }

            if (!System.IO.File.Exists(assemblyPath)) throw new System.IO.FileNotFoundException("Unable to find assembly file " + assemblyPath, assemblyPath);

            var assembly = Assembly.LoadFrom(assemblyPath);
            // The name must be namespace-qualified; GetType returns null for an unknown name,
            // which is reported without an inner exception.
            Type type = assembly.GetType(className);
            if (type == null) throw new TypeInitializationException(className, null);

            // A cast to T that fails also falls inside the try, so it surfaces with the
            // InvalidCastException as the inner exception.
            try
            {
                object instanceInterface;
                
                if (parameters != null)
                    instanceInterface = ActivatorUtilities.CreateInstance(serviceProvider, type, parameters);
                else
                    instanceInterface = ActivatorUtilities.CreateInstance(serviceProvider, type);

                return (T)instanceInterface;
            }
            catch (Exception e)
            {
                throw new TypeInitializationException(className, e);
            }
        }

        private static string GetFullPath(String relativePath)
        {
            return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, relativePath);
        }
        public Reflection()
        {
        }
    }
}

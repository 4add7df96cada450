/*
 * Redirects failed assembly loads for a fixed set of library names to the DLL file of that name
 * beside this module, whatever version was requested. The static handler has the signature of an
 * AppDomain.AssemblyResolve handler. It filters out resource and serializer requests, then passes
 * the request to an instance method that takes the simple name from the requested full name,
 * checks it against the list and loads the file. Every failure ends as a null return with a log
 * entry.
 */
using System;
using System.Reflection;
using Logging.Api;
using ST = Logging.Shared;
using System.Collections.Generic;
using System.IO;
using Common.String;

namespace Common.AssemblyBindingRedirect
{
    public class AssemblyBindingRedirect
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static Assembly CurrentDomain_AssemblyResolve( object sender, ResolveEventArgs args )
        {
            // Satellite resource and generated serializer assemblies are never redirected;
            // returning null reports them as not resolved.
            if( args.Name.Contains( ".resources" ) || args.Name.Contains( ".XmlSerializers" ) )
            {
                return null;
            }

            Assembly result = null;

            try
            {
                result = new AssemblyBindingRedirect().CurrentDomain_AssemblyResolve_Main( sender, args );
            }
            catch( Exception e )
            {
                Logger.Error( "[AcknowledgedException] CurrentDomain_AssemblyResolve runs as part of the .NET DLL loader. It's better if we cannot redirect an Assembly than to crash.", e );
            }

            return result;
        }

        public Assembly CurrentDomain_AssemblyResolve_Main( object sender, ResolveEventArgs args )
        {
            Assembly result = null;

            Logger.Debug($">> '{args.Name}'");

            // Item1 is taken as the simple assembly name ahead of ", Version="; an empty value
            // stops the resolve with null.
            string filePartName = new ExtractorFromString().SplitFirst_RestBeginsWithSeparator( args.Name, ", Version=", false ).Item1;

            if( string.IsNullOrEmpty( filePartName ) )
            {
                return null;
            }

            // The match is exact and case-sensitive, and the list is rebuilt on each call; the
            // requested version is ignored, so any version of a listed name gets the local file.
            if( GetListOfDllsToRedirect().Contains( filePartName ) )
            {
                // The path is the module's directory plus the name and ".dll", so for "Quartz" it
                // ends in "Quartz.dll".
                result = Assembly.LoadFrom( Path.Combine( new ST.DirectoryOfThisModule().GetDirectoryOfThisModule(), $"{filePartName}.dll" ) );
            }

            if( result == null )
            {
                Logger.Error( $"<< Could not load assembly/DLL '{args.Name}'." );
            }
            else
            {
                Logger.Information( $"<< Instead of '{args.Name}'. We have loaded assembly/DLL '{result.FullName}'." );
            }

            return result;

        }

        /// <summary>
        /// Entries are simple names without the ".dll" extension; adding a name here redirects that
        /// assembly as well.
        /// </summary>
        public List<string> GetListOfDllsToRedirect()
        {
            List<string> result = new List<string>()
            {
                "Autofac",
                "CBOR",
                "Common.Logging",
                "Common.Logging.Core",
                "DSInternals.Common",
                "DSInternals.Replication",
                "DSInternals.Replication.Interop",
                "DSInternals.Replication.Model",
                "DSInternals.SAM",
                "MediatR",
                "Microsoft.Bcl.AsyncInterfaces",
                "Microsoft.Extensions.Configuration",
                "Microsoft.Extensions.Configuration.Abstractions",
                "Microsoft.Extensions.Configuration.Binder",
                "Microsoft.Extensions.Configuration.CommandLine",
                "Microsoft.Extensions.Configuration.FileExtensions",
                "Microsoft.Extensions.Configuration.Json",
                "Microsoft.Extensions.DependencyInjection",
                "Microsoft.Extensions.DependencyInjection.Abstractions",
                "Microsoft.Extensions.FileProviders.Abstractions",
                "Microsoft.Extensions.FileProviders.Physical",
                "Microsoft.Extensions.FileSystemGlobbing",
                "Microsoft.Extensions.Hosting.Abstractions",
                "Microsoft.Extensions.Options",
                "Microsoft.Extensions.Options.ConfigurationExtensions",
                "Microsoft.Extensions.Primitives",
                "Namotion.Reflection",
                "NDceRpc.Microsoft",
                "Newtonsoft.Json",
                "NJsonSchema",
                "Quartz",
                "System.Buffers",
                "System.Diagnostics.DiagnosticSource",
                "System.Memory",
                "System.Numerics",
                "System.Numerics.Vectors",
                "System.Runtime.CompilerServices.Unsafe",
                "System.Text.Encodings.Web",
                "System.Text.Json",
                "System.ValueTuple",
                "System.Threading.Tasks.Extensions",
                "System.Windows.Interactivity",
                "Topshelf",
                "Topshelf.Autofac"
            };

            return result;
        }
    }
}

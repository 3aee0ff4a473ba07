using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using Caliburn.Micro;
using Dorrimex.Core;
using Xunit;

namespace Dorrimex.Tests
{
    public class CaliburnTests
    {
        /// <summary>
        /// Views derive from WPF types, which cannot be loaded here (nor can some view models), so
        /// the assembly's type definitions are read from its metadata.
        /// </summary>
        [Fact]
        public void EveryScreenHasAView()
        {
            var assembly = typeof(Global).Assembly;
            using (var pe = new PEReader(File.OpenRead(assembly.Location)))
            {
                var reader = pe.GetMetadataReader();
                var types = reader.TypeDefinitions.Select(reader.GetTypeDefinition).Where(t => t.GetDeclaringType().IsNil)
                    .ToDictionary(t => reader.GetString(t.Namespace) + "." + reader.GetString(t.Name));

                var screens = types.Where(t => t.Key.StartsWith("Dorrimex.ViewModels.", StringComparison.Ordinal) &&
                                               (t.Value.Attributes & TypeAttributes.Abstract) == 0 &&
                                               IsScreen(reader, t.Value.BaseType))
                    .Select(t => t.Key).ToList();

                Assert.Contains("Dorrimex.ViewModels.ContentViewModel", screens);
                Assert.Contains("Dorrimex.ViewModels.MainViewModel", screens);
                Assert.Contains("Dorrimex.ViewModels.AboutViewModel", screens);
                // Some view models cannot be loaded here either: the rule gets a type of the same name.
                var module = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("Names"), AssemblyBuilderAccess.Run).DefineDynamicModule("Names");
                Assert.All(screens, s => Assert.Contains(ViewLocator.GetViewTypeName(module.DefineType(s).CreateType()), types.Keys));
            }
        }

        /// <summary>
        /// Follows the base types through the assembly to the first one outside it, and asks
        /// whether that one is a Caliburn Screen.
        /// </summary>
        private static bool IsScreen(MetadataReader reader, EntityHandle baseType)
        {
            while (baseType.Kind == HandleKind.TypeDefinition)
            {
                baseType = reader.GetTypeDefinition((TypeDefinitionHandle)baseType).BaseType;
            }

            if (baseType.Kind == HandleKind.TypeSpecification)
            {
                var blob = reader.GetBlobReader(reader.GetTypeSpecification((TypeSpecificationHandle)baseType).Signature);
                blob.ReadSignatureTypeCode();
                blob.ReadSignatureTypeCode();
                baseType = blob.ReadTypeHandle();
            }

            if (baseType.Kind != HandleKind.TypeReference)
            {
                return false;
            }

            var names = new List<string>();
            var reference = reader.GetTypeReference((TypeReferenceHandle)baseType);
            names.Insert(0, reader.GetString(reference.Name));
            while (reference.ResolutionScope.Kind == HandleKind.TypeReference)
            {
                reference = reader.GetTypeReference((TypeReferenceHandle)reference.ResolutionScope);
                names.Insert(0, reader.GetString(reference.Name));
            }

            var type = typeof(Screen).Assembly.GetType(reader.GetString(reference.Namespace) + "." + string.Join("+", names));
            return type != null && typeof(Screen).IsAssignableFrom(type);
        }
    }
}

/*
 * Turns kubeconfig YAML text into a KubeConfig object, reading any SecureString property through a
 * custom converter that copies each scalar character into a read-only SecureString.
 */
using GartaTro.AssetType.Kubernetes.Models;
using System;
using System.Linq;
using System.Security;
using YamlDotNet.Core;
using YamlDotNet.Core.Events;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace GartaTro.AssetType.Kubernetes.Helpers
{
    class SecureStringConverter : IYamlTypeConverter
    {
        public bool Accepts(Type type)
        {
            return type == typeof(SecureString);
        }

        public object ReadYaml(IParser parser, Type type)
        {
            var secureString = parser
                .Consume<Scalar>()
                .Value
                .Aggregate(new SecureString(), (ss, ch) => { ss.AppendChar(ch); return ss; });
            secureString.MakeReadOnly();
            return secureString;
        }

        /// <summary>
        /// Writing is not supported, so this converter works only for deserialization.
        /// </summary>
        public void WriteYaml(IEmitter emitter, object value, Type type)
        {
            throw new NotSupportedException();
        }
    }

    public static class YamlDeserializer
    {
        static IDeserializer _deserializer = new DeserializerBuilder()
            .WithNamingConvention(CamelCaseNamingConvention.Instance)
            .WithTypeConverter(new SecureStringConverter())
            .IgnoreUnmatchedProperties()
            .Build();

        public static KubeConfig ParseYamlFile(string yamlFile)
        {
            // The argument is the YAML content itself, not a file path; keys map in camelCase, and
            // keys with no matching property are ignored.
            return _deserializer.Deserialize<KubeConfig>(yamlFile);
        }
    }
}

/*
 * Lowercases JSON property names for Newtonsoft.Json in two ways: a contract resolver that
 * rewrites each property after the default resolution, or a naming strategy that can be plugged
 * into a resolver.
 */
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ELREVIA.VirtualPlcCommunicator.JsonSerializerHelpers
{
    public class FlatCaseContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var jsonProperty = base.CreateProperty(member, memberSerialization);
            // A null name stays null instead of throwing; for example "NicIp" becomes "nicip".
            jsonProperty.PropertyName = jsonProperty.PropertyName?.ToLower();
            return jsonProperty;
        }
    }

    public class FlatCaseNamingStrategy : NamingStrategy
    {
        protected override string ResolvePropertyName(string name)
        {
            return name.ToLower();
        }
    }
}

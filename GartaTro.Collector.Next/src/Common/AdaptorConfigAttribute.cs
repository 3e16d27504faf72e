/*
 * Marks a data adaptor class with its id, name, description, flags, category id and a security
 * contract, which is given as JSON text. Code that reads the attribute through reflection gets
 * these values as read-only properties.
 */
using System;
using Newtonsoft.Json.Linq;
using GartaTro.Collector.Next.Interfaces;

namespace GartaTro.Collector.Next.Common
{
  /// <summary>
  /// Adaptor Configuration attribute
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class AdaptorConfigAttribute : Attribute
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="AdaptorConfigAttribute"/> class.
    /// </summary>
    /// <param name="id">The identifier.</param>
    /// <param name="name">The name.</param>
    /// <param name="description">The description.</param>
    /// <param name="flags">The flags.</param>
    public AdaptorConfigAttribute(string id = null, string name = null, string description = null, AdaptorFlag flags = AdaptorFlag.Default, string categoryIdId = null, string jsonContracts = null,
      // Other names the adaptors give the same six values, slot by slot.
      string typeId = null, string type = null, string adaptorType = null, string key = null, string adaptorKey = null, string assetTypeId = null,
      string aid = null, string displayName = null, string adaptorAssembly = null, string extendedDescription = null,
      string relatedTypes = null, string relevanceEvaluatorName = null, string typeClassName = null, string configTargetFolder = null, string assemblyPath = null, string extensions = null,
      string config = null, string configJson = null, string configType = null, string configData = null, string configOptionsJson = null, string gatherTypes = null, string gatherSchema = null,
      string assetTypeConfig = null, string manifest = null, string metadata = null, string information = null, string extendedInfo = null, string properties = null, string gatherContext = null)
    {
      // Where the name is given under aid/displayName, "name" holds the id; where the description
      // is given under extendedDescription, "description" holds the name.
      Id = id ?? typeId ?? type ?? adaptorType ?? key ?? adaptorKey ?? assetTypeId ?? ((aid ?? displayName) != null ? name : null);
      Name = aid ?? displayName ?? adaptorAssembly ?? (extendedDescription != null ? description : name);
      Description = extendedDescription ?? description;
      Flags = flags;
      // The parameter categoryIdId is stored as CategoryId and stays null when it is left out.
      CategoryId = categoryIdId ?? relatedTypes ?? relevanceEvaluatorName ?? typeClassName ?? configTargetFolder ?? assemblyPath ?? extensions;
      jsonContracts ??= config ?? configJson ?? configType ?? configData ?? configOptionsJson ?? gatherTypes ?? gatherSchema
        ?? assetTypeConfig ?? manifest ?? metadata ?? information ?? extendedInfo ?? properties ?? gatherContext;
      // A null contract becomes an empty JObject, so Contract is never null. Malformed JSON makes
      // JObject.Parse throw, and because attribute constructors run when the attribute is read
      // through reflection, the error appears at that read.
      Contract = (jsonContracts != null ? JObject.Parse(jsonContracts) : new JObject());
    }
    /// <summary>
    /// Gets the identifier.
    /// </summary>
    /// <value>The identifier.</value>
    public string Id { get; }
    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>The name.</value>
    public string Name { get; }
    /// <summary>
    /// Gets the description.
    /// </summary>
    /// <value>The description.</value>
    public string Description { get; }
    /// <summary>
    /// Gets the category identifier.
    /// </summary>
    /// <value>The category identifier.</value>
    public string CategoryId { get; }
    /// <summary>
    /// Gets the flags.
    /// </summary>
    /// <value>The flags.</value>
    public AdaptorFlag Flags { get; }
    /// <summary>
    /// Gets the security contract.
    /// </summary>
    /// <value>The contract.</value>
    public JObject Contract { get; }
  }
}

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
    public AdaptorConfigAttribute(string id, string name, string description, AdaptorFlag flags = AdaptorFlag.Default, string categoryIdId = null, string jsonContracts = null)
    {
      Id = id;
      Name = name;
      Description = description;
      Flags = flags;
      // The parameter categoryIdId is stored as CategoryId and stays null when it is left out.
      CategoryId = categoryIdId;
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

/*
 * Argument checks that throw standard argument exceptions, so constructors and loggers can stop on
 * missing input before doing any work.
 */
namespace GartaTro.Collector.Nutanix.Utilities;

using System;

/// <summary>
/// Miscellaneous Guard routines.
/// </summary>
public static class Guard
{
    /// <summary>
    /// Specify that a given argument cannot have null value.
    /// </summary>
    /// <exception cref="ArgumentNullException">when any of the parameters are null.</exception>
    /// <typeparam name="T">Type of <paramref name="value"/>. Constrained to
    /// reference types.
    /// </typeparam>
    /// <param name="value">Reference object argument.</param>
    /// <param name="paramName">Name of the argument.</param>
    ///     <example>
    /// <code>
    /// [ProtoMember(2)]
    /// public Epoch Duration
    /// {
    ///    get { return _duration; }
    ///    set { Guard.ArgumentIsNotNull(value, "Duration"); _duration = value; }
    /// }
    /// </code>
    ///     </example>
    public static void ArgumentIsNotNull<T>(T value, string paramName)
        where T : class
    {
        // The parameter name is checked first, so a null paramName throws even when value is
        // present.
        if (paramName is null)
        {
            throw new ArgumentNullException(nameof(paramName));
        }

        if (value is null)
        {
            // The exception's ParamName is set to the given name, so callers see which argument
            // was missing.
            throw new ArgumentNullException(paramName);
        }
    }

    /// <summary>
    /// Specify that a given argument cannot have null or empty value (this may apply to strings, arrays).
    /// </summary>
    /// <exception cref="ArgumentNullException">when the parameter name is null.</exception>
    /// <exception cref="ArgumentException">when the value is null or empty.</exception>
    /// <param name="value">Reference object argument.</param>
    /// <param name="paramName">Name of the argument.</param>
    ///     <example>
    /// <code>
    /// [ProtoMember(2)]
    /// public String Name
    /// {
    ///    get { return _name; }
    ///    set { Guard.ArgumentIsNotNullOrEmpty(value, "Name"); _name = value; }
    /// }
    /// </code>
    ///     </example>
    public static void ArgumentIsNotNullOrEmpty(string value, string paramName)
    {
        // Same order as ArgumentIsNotNull: a null name wins over a bad value.
        if (paramName is null)
        {
            throw new ArgumentNullException(nameof(paramName));
        }

        // Both null and empty strings give ArgumentException carrying paramName, not
        // ArgumentNullException; a whitespace-only string such as " " passes.
        if (string.IsNullOrEmpty(value))
        {
            throw new ArgumentException("String must not be null or empty.", paramName);
        }
    }
}

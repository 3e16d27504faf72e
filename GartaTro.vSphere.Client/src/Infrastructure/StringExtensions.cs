/*
 * Adds string helpers: splitting at the first match of a separator, collapsing control and space
 * characters, converting to and from SecureString, and a prefix test that can ignore
 * non-alphanumeric characters. Every regex call shares one 30-second timeout.
 */
using System;
using System.Security;
using System.Text.RegularExpressions;

namespace GartaTro.vSphere.Client.Infrastructure;

public static class StringExtensions
{
    public const int DefaultRegexTimeoutSeconds = 30;


    /// <summary>
    /// Splits at the first case-insensitive match only. For example, KeyXvalueXmore with x gives
    /// Key and valueXmore. Throws ArgumentException when the separator is absent.
    /// </summary>
    public static string[] Split(this string input, string separator)
    {
        var idx = input.IndexOf(separator, StringComparison.CurrentCultureIgnoreCase);

        var split = idx + separator.Length;

        if (idx == -1)
        {
            throw new ArgumentException($"The separator value {separator} was not found in the input string",
                nameof(separator));
        }

        var first = input.Substring(0, idx);
        var next = input.Substring(split, input.Length - split);

        return new[] { first, next };
    }

    public static string Sanitize(this string input)
    {
        // First turns each control or space-separator character into a space, then collapses runs
        // of two or more whitespace characters into one space and trims. For example, a, two tabs,
        // b and a trailing space becomes a b.
        return Regex.Replace(Regex.Replace(input, @"[\p{C}\p{Zs}]", " ", RegexOptions.None, TimeSpan.FromSeconds(DefaultRegexTimeoutSeconds)), @"\s{2,}", " ", RegexOptions.None, TimeSpan.FromSeconds(DefaultRegexTimeoutSeconds)).Trim();
    }

    public static SecureString Secure(this string input)
    {
        var securedPassword = new SecureString();

        // Copies the string into a new SecureString one character at a time, so the input must not
        // be null.
        foreach (var c in input)
        {
            securedPassword.AppendChar(c);
        }

        return securedPassword;
    }

    /// <summary>
    /// Copies the secret into unmanaged memory to read it back as a string. The finally block
    /// zeroes and frees that memory even if reading fails.
    /// </summary>
    public static string UnSecure(this SecureString input)
    {
        IntPtr valuePtr = IntPtr.Zero;

        try
        {
            valuePtr = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(input);
            return System.Runtime.InteropServices.Marshal.PtrToStringUni(valuePtr) ?? String.Empty;
        }
        finally
        {
            System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
        }
    }

    /// <summary>
    /// When ignoreNonAlphaNumeric is set, both strings lose every character outside ASCII letters
    /// and digits before the prefix check. For example, v-7.0 becomes v70 and so begins with v7.
    /// </summary>
    public static bool BeginsWith(this string left, string right, StringComparison stringComparison = StringComparison.InvariantCulture, bool ignoreNonAlphaNumeric = false)
    {
        var leftString = left;
        var rightString = right;

        if (ignoreNonAlphaNumeric)
        {
            leftString = Regex.Replace(left, @"[^a-zA-Z0-9]", String.Empty, RegexOptions.None, TimeSpan.FromSeconds(DefaultRegexTimeoutSeconds));
            rightString = Regex.Replace(right, @"[^a-zA-Z0-9]", String.Empty, RegexOptions.None, TimeSpan.FromSeconds(DefaultRegexTimeoutSeconds));
        }

        return leftString.StartsWith(rightString, stringComparison);
    }
}

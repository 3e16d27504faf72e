namespace GartaTro.WelleVex.AsupParser.Parsers.Interfaces
{
    /// <summary>
    /// Represents parser that can be parse data.
    /// </summary>
    /// <typeparam name="T">type of the data which's parser can be parsed</typeparam>
    public interface IParsable<out T>
    {
        /// <summary>
        /// Parses source and returns parsed object.
        /// </summary>
        T Parse();
    }
}

namespace GartaTro.AssetType.Pure.Config
{
    /// <summary>
    /// One REST resource to collect: Command is the path under api/{version}/ (performance
    /// commands may hold {0} = duration, {1}/{2} = start/end time in ms); Name names its file.
    /// </summary>
    public class PureCommand
    {
        public PureCommand(string name, string command)
        {
            Name = name;
            Command = command;
        }

        public string Name { get; }
        public string Command { get; }
    }
}

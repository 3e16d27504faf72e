namespace SeltaRio.SyvoVel.ImportServerList.Impl;

/// <summary>
/// Concrete implementation of <see cref="BaseServerRowViewModel"/> so we dont have to worry about casting ViewModels everywhere in the View.
/// </summary>
public class ServerRowViewModel : BaseServerRowViewModel
{
}

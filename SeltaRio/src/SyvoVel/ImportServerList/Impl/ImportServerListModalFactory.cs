/*
 * Creates a new import dialog and view model on each call, all sharing the one non-null model
 * given at construction.
 */
using GartaTro.Collector.Common.Helper;

namespace SeltaRio.SyvoVel.ImportServerList.Impl;

/// <summary>
/// Concrete implementation of <see cref="IImportServerListModalFactory"/>
/// </summary>
public class ImportServerListModalFactory : IImportServerListModalFactory
{
    #region Private Fields
    private readonly IImportServerListModel _model;
    #endregion
    #region Constructors
    public ImportServerListModalFactory(IImportServerListModel model)
    {
        Enforce.NotNull(model, nameof(model));
        _model = model;
    }
    #endregion
    #region IImportServerListModalFactory
    
    public IImportServerListModal Get()
    {
        // Because the model is shared, a new view model does not show names the model already
        // holds; its rows fill only from later changes.
        return new ImportServerListModal(new ImportServerListViewModel(_model));
    }
    #endregion
}

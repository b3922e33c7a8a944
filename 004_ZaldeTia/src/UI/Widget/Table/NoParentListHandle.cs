/*
 * Base handler for tables that list entities without a parent: it reports no parent and no parent
 * choices, keeps one filler built by its parameterless constructor, and on data changes lets
 * ScreenUtils update that filler, returning whether it did.
 */
using ZaldeTia.API.Entity;
using ZaldeTia.Data.DataGridFiller;

namespace ZaldeTia.UI.Widget.Table;

internal abstract class NoParentListHandle<TFiller, TEntity> : TableWidgetHandler
    where TFiller : IEditableDataGridFiller<TEntity>, new()
    where TEntity : Entity
{
    public override bool HasParentEntity => false;

    public override Task<IEnumerable<Entity>> GetPossibleParentEntitiesAsync() => Task.FromResult(Enumerable.Empty<Entity>());
    public override Task<Entity?> GetSelectedParentEntityAsync() => Task.FromResult<Entity?>(null);

    protected TFiller _dataGridFiller = new();
    
    public override Task<bool> UpdateData(DataChangedEventArgs e)
    {
        var updated = ScreenUtils.UpdateDataGridFillerAfterDataChange(_dataGridFiller, e);
        return Task.FromResult(updated);
    }

    public override Task<IDataGridFiller> GetDataGridFillerAsync() => Task.FromResult((IDataGridFiller)_dataGridFiller);
}

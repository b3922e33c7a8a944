/*
 * Lets the user pick entities to add to a graph as series from a two-level checkbox tree, and
 * gathers the checked ones into AddedEntities when Add is clicked. LoadDataAsync needs BaseForm
 * set first. It builds a map from parent to children under a read lock inside a loading dialog,
 * then turns that map into tree nodes. In price mode the roots are portfolios plus "Instruments"
 * and "Currencies" groups, and the children are instruments and currencies. In portfolio mode the
 * roots are portfolios and the children are their positions. Only in price mode do check changes
 * propagate between parents, children and repeated entities.
 */
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using ZaldeTia.UI.Dialog;

namespace ZaldeTia.UI.Screen.Graph;

public partial class GraphAddSeriesDialog : UserControl, IScreen, ICloseableScreen
{
    private readonly GraphType _graphType;
    public UserControl UserControl => this;
    public IFormBase? BaseForm { get; set; } = null;
    
    public HashSet<Entity> AddedEntities { get; } = new();
    
    /// <summary>
    /// Setting Checked inside the AfterCheck handler raises AfterCheck again; while this is true
    /// those nested events return at once, so one user click is synchronized a single time.
    /// </summary>
    private bool isNodeSynchronizationInProgress = false;

    /// <summary>
    /// Used by the public constructor, which chains to it so the designer controls exist before the
    /// graph type is stored.
    /// </summary>
    private GraphAddSeriesDialog()
    {
        InitializeComponent();
    }

    public GraphAddSeriesDialog(GraphType graphType) : this()
    {
        this._graphType = graphType;
    }

    public async Task LoadDataAsync()
    {
        // The null-forgiving operator means a missing BaseForm throws here rather than being
        // skipped.
        BaseForm!.Resizeble = true;
        Dictionary<EntityWrapper, IEnumerable<EntityWrapper>>? hierarchy = null;
        Exception? exception = null;
        // Failures are caught inside the callback and kept in a local, so the error box and
        // closing of the screen happen after the loading dialog has finished.
        await LoadingDialog.ShowLoading(() =>
        {
            try
            {
                Utils.ExecuteInLock(LockType.READ, () =>
                {
                    hierarchy = _graphType == GraphType.PRICE ? LoadPriceHierarchy() : LoadPortfolioHierarchy();
                });
            }
            catch (Exception e)
            {
                exception = e;
            }
        }, "Loading entities");

        if (exception is not null)
        {
            ScreenUtils.ShowErrorMessageBox("An error occurred while loading the data: " + exception.Message);
            CloseScreen();
            return;
        }

        // In price mode the roots become plain nodes, so portfolios and groups can't be added
        // themselves, only their children; in portfolio mode the portfolio roots carry their
        // entity too.
        FillTreeView(hierarchy!, _graphType != GraphType.PRICE);
    }

    private static Dictionary<EntityWrapper, IEnumerable<EntityWrapper>> LoadPriceHierarchy()
    {
        Dictionary<EntityWrapper, IEnumerable<EntityWrapper>> hierarchy = new();
        // Portfolios are added before the two group keys; FillTreeView adds roots in the
        // dictionary's enumeration order.
        AddPortfoliosToHierarchy(hierarchy, instrumentAsPosition: false, addCurrency: true);
        AddInstrumentsToHierarchy(hierarchy);
        AddCurrenciesToHierarchy(hierarchy);
        
        return hierarchy;
    }

    private static Dictionary<EntityWrapper, IEnumerable<EntityWrapper>> LoadPortfolioHierarchy()
    {
        Dictionary<EntityWrapper, IEnumerable<EntityWrapper>> hierarchy = new();
        AddPortfoliosToHierarchy(hierarchy, instrumentAsPosition: true, addCurrency: false);
        
        return hierarchy;
    }

    private static void AddInstrumentsToHierarchy(Dictionary<EntityWrapper, IEnumerable<EntityWrapper>> hierarchy)
    {
        // GetInstrumentList runs here, but the Select projection is deferred until FillTreeView
        // enumerates it.
        hierarchy[new EntityWrapper("Instruments")] = IZaldeTiaApp.Instance.DataManager
            .GetInstrumentList()
            .Select(i => new EntityWrapper(i, i.Name));
    }

    private static void AddCurrenciesToHierarchy(Dictionary<EntityWrapper, IEnumerable<EntityWrapper>> hierarchy)
    {
        hierarchy[new EntityWrapper("Currencies")] = IZaldeTiaApp.Instance.DataManager.GetCurrencyList()
            .Select(c => new EntityWrapper(c, c.Name));
    }

    /// <summary>
    /// instrumentAsPosition picks whether each child wraps the position or its instrument; the
    /// label is the instrument name either way. Example: a portfolio with two positions in price
    /// mode gets three children, two instruments and then the portfolio currency.
    /// </summary>
    private static void AddPortfoliosToHierarchy(Dictionary<EntityWrapper, IEnumerable<EntityWrapper>> hierarchy, bool instrumentAsPosition, bool addCurrency)
    {
        IDataManager dataManager = IZaldeTiaApp.Instance.DataManager;
        List<PortfolioEntity> portfolios = dataManager.GetPortfolioList();
            
        foreach (PortfolioEntity portfolio in portfolios)
        {
            List<EntityWrapper> children = new();
            // One position query per portfolio, filtered by its id.
            List<PositionEntity> positions = dataManager.GetPositionList(
                new PositionEntity.Filters { PortfolioId = portfolio.Id });

            foreach (PositionEntity position in positions)
            {
                children.Add(new EntityWrapper(instrumentAsPosition ? position : position.Instrument, position.Instrument.Name));
            }

            if (addCurrency)
                children.Add(new EntityWrapper(portfolio.Currency, portfolio.Currency.Name));
                    
            hierarchy[new EntityWrapper(portfolio, portfolio.Name)] = children;
        }
    }

    /// <summary>
    /// The tree has only two levels; every child node carries an entity, while group roots have a
    /// null Entity.
    /// </summary>
    private void FillTreeView(Dictionary<EntityWrapper, IEnumerable<EntityWrapper>> hierarchy, bool rootIsEntity)
    {
        foreach (EntityWrapper parent in hierarchy.Keys)
        {
            TreeNode parentNode = rootIsEntity ? new EntityTreeNode(parent, parent.Name) : new TreeNode(parent.Name);
            
            foreach (EntityWrapper child in hierarchy[parent])
            {
                parentNode.Nodes.Add(new EntityTreeNode(child, child.Name));
            }

            treeViewEntities.Nodes.Add(parentNode);
        }
    }

    public Task<bool> PrepareCloseAsync() => Task.FromResult(true);

    public void CloseScreen() => BaseForm!.CloseForm();

    // Do not check, when clicked on checkbox
    private void treeViewEntities_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
    {
        var info = treeViewEntities.HitTest(e.Location);
        
        // The TreeView already toggles the box on a checkbox click, so toggling here too would
        // undo it.
        if (info.Location == TreeViewHitTestLocations.StateImage) // Is CheckBox
            return;

        // A click on the label toggles the node; clicks elsewhere on the row, such as the indent
        // or expand button, change nothing.
        if (info.Location == TreeViewHitTestLocations.Label) // Is Text
            e.Node.Checked = !e.Node.Checked;
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
        CloseScreen();
    }

    private void treeViewEntities_AfterCheck(object sender, TreeViewEventArgs e)
    {
        // In portfolio mode nodes are checked independently, with no propagation.
        if (_graphType != GraphType.PRICE || isNodeSynchronizationInProgress || e.Node is null)
            return;
        
        isNodeSynchronizationInProgress = true;
        
        // Pushes the node's state to its children and mirrors each child's entity elsewhere; e.g.
        // checking a portfolio checks its instruments, the same instruments under "Instruments",
        // and that root is then recomputed.
        foreach (TreeNode childNode in e.Node.Nodes)
        {
            childNode.Checked = e.Node.Checked;

            if (childNode is EntityTreeNode { NodeEntity.Entity: not null } childEntity)
                SynchronizeEntityCheckedState(childEntity.NodeEntity.Entity, childEntity.Checked);
        }

        // For a child, the parent is recomputed from its siblings and the entity mirrored under
        // other roots; for a root, it is recomputed from the children just set.
        if (e.Node.Parent is not null)
        {
            SynchronizeNodeChildrenCheckedState(e.Node.Parent);
            
            if (e.Node is EntityTreeNode { NodeEntity.Entity: not null } parentEntity)
                SynchronizeEntityCheckedState(parentEntity.NodeEntity.Entity, parentEntity.Checked);
        }
        else
            SynchronizeNodeChildrenCheckedState(e.Node);

        isNodeSynchronizationInProgress = false;
    }

    /// <summary>
    /// Scans only second-level nodes; each node holding an entity equal by == and in the other
    /// state is flipped, and its parent recomputed.
    /// </summary>
    private void SynchronizeEntityCheckedState(Entity entity, bool checkedState)
    {
        if (_graphType != GraphType.PRICE)
            return;

        foreach (TreeNode rootNode in treeViewEntities.Nodes)
        {
            foreach (TreeNode childNode in rootNode.Nodes)
            {
                if (childNode is EntityTreeNode treeEntity &&
                    treeEntity.NodeEntity.Entity == entity && treeEntity.Checked != checkedState)
                {
                    treeEntity.Checked = checkedState;
                    SynchronizeNodeChildrenCheckedState(childNode.Parent);
                }
            }
        }
    }

    /// <summary>
    /// A parent ends up checked exactly when every child is checked; e.g. two of three checked
    /// leaves it unchecked. Leaf nodes are left alone.
    /// </summary>
    private void SynchronizeNodeChildrenCheckedState(TreeNode treeNode)
    {
        if (_graphType != GraphType.PRICE || treeNode.Nodes.Count == 0)
            return;

        bool allChildrenChecked = true;

        foreach (TreeNode parentChildNode in treeNode.Nodes)
        {
            allChildrenChecked &= parentChildNode.Checked;
        }
        
        // Writing only on a difference avoids raising AfterCheck needlessly.
        if (treeNode.Checked != allChildrenChecked)
            treeNode.Checked = allChildrenChecked;
    }

    /// <summary>
    /// Collects checked entity nodes from both levels; plain group roots are skipped by the
    /// pattern, and the HashSet stores an entity checked in two places once. Entries are only
    /// added, never cleared.
    /// </summary>
    private void buttonAdd_Click(object sender, EventArgs e)
    {
        foreach (TreeNode rootNode in treeViewEntities.Nodes)
        {
            if (rootNode.Checked && rootNode is EntityTreeNode { NodeEntity.Entity: not null } rootEntity)
                AddedEntities.Add(rootEntity.NodeEntity.Entity);
            
            foreach (TreeNode childNode in rootNode.Nodes)
            {
                if (childNode.Checked && childNode is EntityTreeNode { NodeEntity.Entity: not null } childEntity)
                    AddedEntities.Add(childEntity.NodeEntity.Entity);
            }
        }
        
        CloseScreen();
    }

    private class EntityTreeNode : TreeNode
    {
        public EntityWrapper NodeEntity { get; }

        public EntityTreeNode(EntityWrapper nodeEntity, string text) : base(text)
        {
            NodeEntity = nodeEntity;
        }
    }

    /// <summary>
    /// Entity is null for name-only group roots such as "Instruments".
    /// </summary>
    private struct EntityWrapper
    {
        public Entity? Entity;
        public string Name;

        public EntityWrapper(Entity entity, string name)
        {
            Entity = entity;
            Name = name;
        }

        public EntityWrapper(string name)
        {
            Entity = null;
            Name = name;
        }
    }
}

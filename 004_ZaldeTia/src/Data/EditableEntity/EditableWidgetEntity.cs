/*
 * Holds an editable copy of a dashboard widget. Setters change the dashboard, title, rectangle,
 * type id and config JSON, and each returns this for chaining. Save passes the dashboard through
 * GetBaseEntity before writing the data to BaseEntity. Id, equality and hash code follow
 * BaseEntity.
 */
using System;
using ZaldeTia.API;
using ZaldeTia.API.Entity;
using System.Drawing;

namespace ZaldeTia.Data.EditableEntity;

internal sealed class EditableWidgetEntity : WidgetEntity, IEditableEntity<WidgetEntity>, IEquatable<EditableWidgetEntity>, IEquatable<WidgetEntity>
{
    /// <summary>
    /// Taking Id from BaseEntity gives the editable copy the same identity as the widget it edits.
    /// </summary>
    public override EntityId Id => BaseEntity.Id;
    public new WidgetEntity BaseEntity { get; }

    public EditableWidgetEntity(WidgetEntity baseEntity) : base(baseEntity)
    {
        BaseEntity = EditableEntityUtils.GetBaseEntity(baseEntity);
    }

    public EditableWidgetEntity SetDashboard(DashboardEntity dashboard)
    {
        _data.Dashboard = dashboard;
        return this;
    }

    public EditableWidgetEntity SetTitle(string title)
    {
        _data.Title = title;
        return this;
    }

    public EditableWidgetEntity SetRectangle(Rectangle rectangle)
    {
        _data.Rectangle = rectangle;
        return this;
    }

    public EditableWidgetEntity SetTypeId(string typeId)
    {
        _data.TypeId = typeId;
        return this;
    }

    public EditableWidgetEntity SetConfigJson(string configJson)
    {
        _data.ConfigJson = configJson;
        return this;
    }

    public void Save(IDataManager dataManager)
    {
        // The dashboard is passed through GetBaseEntity before UpdateOriginal, just as the
        // constructor does for BaseEntity.
        _data.Dashboard = EditableEntityUtils.GetBaseEntity(_data.Dashboard);
        UpdateOriginal(dataManager, BaseEntity);
    }

    public override bool Equals(object obj)
    {
        // The copy equals both another editable copy and the plain widget it edits, because both
        // compare BaseEntity.
        return Equals(obj as EditableWidgetEntity) || Equals(obj as WidgetEntity);
    }

    public bool Equals(EditableWidgetEntity other)
    {
        return other != null && BaseEntity == other.BaseEntity;
    }

    public bool Equals(WidgetEntity other)
    {
        return BaseEntity == other;
    }

    /// <summary>
    /// Hashing BaseEntity keeps the hash consistent with both Equals overloads.
    /// </summary>
    public override int GetHashCode()
    {
        return BaseEntity.GetHashCode();
    }
}

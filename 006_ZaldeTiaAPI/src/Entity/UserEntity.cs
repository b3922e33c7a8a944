using System;

namespace ZaldeTia.API.Entity
{
/// <summary>
/// User entity domain class
/// </summary>
public class UserEntity : Entity<UserEntity, UserEntity.Data>
{
    #region PUBLIC INTERFACE

    #region Data

    /// <summary>
    /// User entity immutable data
    /// </summary>
    public struct Data
    {
        #region PUBLIC INTERFACE

        /// <summary>
        /// Explicit so that new Data() sets Name and LoginName to empty strings; default(Data)
        /// leaves them null.
        /// </summary>
        public Data()
        {
        }

        /// <summary>
        /// User name (first and last)
        /// </summary>
        public string Name { get; set; } = String.Empty;

        /// <summary>
        /// User database login name
        /// </summary>
        public string LoginName { get; set; } = String.Empty;

        #endregion
    }

    #endregion

    #region Properties

    /// <summary>
    /// User name (first and last)
    /// </summary>
    public string Name => _data.Name;

    /// <summary>
    /// User database login name
    /// </summary>
    public string LoginName => _data.LoginName;

    #endregion

    #region Overrides

    /// <summary>
    /// User full name as string
    /// </summary>
    /// <returns>User full name</returns>
    public override string ToString() => Name;

    #endregion

    #endregion

    #region PRIVATE INTERFACE

    #region Entity framework

    /// <summary>
    /// Users are read-only here; saving throws NotSupportedException.
    /// </summary>
    protected override EntitySaveMethod<UserEntity, Data> SaveDelegate => (IEditableDataManager dm, UserEntity e, Data d) => throw new NotSupportedException();

    /// <summary>
    /// Deleting a user also throws NotSupportedException.
    /// </summary>
    protected override EntityDeleteMethod<UserEntity> DeleteDelegate => (IEditableDataManager dm, UserEntity e) => throw new NotSupportedException();

    /// <summary>
    /// Protected so that instances come from Create or CreateNew.
    /// </summary>
    protected UserEntity(EntityId id)
    : base(id)
    {
    }

    protected UserEntity(UserEntity entity)
    : base(entity)
    {
    }

    public static UserEntity Create(EntityId id)
    {
        // Returns the shared instance for a stored id. NEW_ENTITY_ID gives a new uncached user,
        // which cannot be saved.
        return id == NEW_ENTITY_ID ? CreateNew() : s_entities.GetValueOrAdd(id, () => new UserEntity(id));
    }

    public static UserEntity CreateNew()
    {
        return new UserEntity(NEW_ENTITY_ID);
    }

    #endregion
    #endregion
}
}

namespace IxveNor.Erp.Core.BaseEntities
{
    using System.Collections.Generic;
    using Core.Exceptions;

    /// <summary>
    /// Class to set Entity status
    /// </summary>
    public static class EntityStateChanger
    {
        /// <summary>
        /// marks an entiity as created.
        /// </summary>
        /// <param name="entity">entity to mark</param>
        public static void SetEntityAsCreated(BaseEntity entity)
        {
            // Created, loaded and updated all perform the same step, so the state name is only
            // informative to the caller.
            entity.ChangeTracker.ApplyChanges();
        }

        /// <summary>
        /// marks an entiity as loaded.
        /// </summary>
        /// <param name="entity">entity to mark</param>
        public static void SetEntityAsLoaded(BaseEntity entity)
        {
            entity.ChangeTracker.ApplyChanges();
        }

        /// <summary>
        /// marks an entiities as loaded.
        /// </summary>
        /// <param name="entities">entities to mark</param>
        public static void SetEntitiesAsLoaded(IEnumerable<BaseEntity> entities)
        {
            // Entities are processed in sequence. A failure stops the loop, and the entities
            // before it stay applied.
            foreach (var entitity in entities)
            {
                SetEntityAsLoaded(entitity);
            }
        }

        /// <summary>
        /// marks an entiity as inserted.
        /// </summary>
        /// <param name="entity">entity to mark</param>
        public static void SetEntityAsInserted(BaseEntity entity)
        {
            // Every property is reported as changed before ApplyChanges runs, so listeners re-read
            // each value. This covers properties whose setters were never called.
            foreach (var property in entity.Properties)
            {
                entity.RaisePropertyChanged(property.Name);
            }

            entity.ChangeTracker.ApplyChanges();
        }

        /// <summary>
        /// marks entities as inserted.
        /// </summary>
        /// <param name="baseEntities">entities to mark</param>
        public static void SetEntitiesAsInserted(IEnumerable<BaseEntity> baseEntities)
        {
            foreach (var baseEntitity in baseEntities)
            {
                SetEntityAsInserted(baseEntitity);
            }
        }

        /// <summary>
        /// marks an entiity as updated.
        /// </summary>
        /// <param name="entity">entity to mark</param>
        public static void SetEntityAsUpdated(BaseEntity entity)
        {
            entity.ChangeTracker.ApplyChanges();
        }

        /// <summary>
        /// marks an entiities as updated.
        /// </summary>
        /// <param name="baseEntities">entities to mark</param>
        public static void SetEntitiesAsUpdated(IEnumerable<BaseEntity> baseEntities)
        {
            foreach (var baseEntitity in baseEntities)
            {
                SetEntityAsUpdated(baseEntitity);
            }
        }

        /// <summary>
        /// marks an entiity as deleted.
        /// </summary>
        /// <param name="entity">entity to mark</param>
        public static void SetEntityAsDeleted(BaseEntity entity)
        {
            // Only an entity already in EntityState.Delete can be marked as deleted.
            if (entity.EntityState != EntityState.Delete)
            {
                throw new BaseEntityException(entity.EntityState, BaseEntityException.ExceptionTypes.DeletedNotAllowedEntityIsNotMarkAsDelete);
            }

            // The root is marked before its details are checked. If a detail fails the check, the
            // root and any earlier details stay marked Deleted.
            entity.DeletionState = EntityDeletionState.Deleted;

            // This covers details at every nesting level, and each one must also be in the Delete
            // state.
            foreach (var detailEntity in entity.MetaInfo.DetailEntitiesRecursive)
            {
                if (detailEntity.EntityState != EntityState.Delete)
                {
                    throw new BaseEntityException(detailEntity.EntityState, BaseEntityException.ExceptionTypes.DeletedNotAllowedEntityIsNotMarkAsDelete);
                }

                detailEntity.DeletionState = EntityDeletionState.Deleted;
            }
        }

        /// <summary>
        /// marks entities as deleted.
        /// </summary>
        /// <param name="baseEntities">entities to mark</param>
        public static void SetEntitiesAsDeleted(IEnumerable<BaseEntity> baseEntities)
        {
            // A failing entity aborts the batch, and the entities before it stay marked Deleted.
            foreach (var baseEntitity in baseEntities)
            {
                SetEntityAsDeleted(baseEntitity);
            }
        }
    }
}

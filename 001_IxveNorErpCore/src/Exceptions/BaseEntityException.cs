/*
 * Exception that carries the entity state and the kind of rule broken. Message is built from both
 * values rather than passed to the base constructor.
 */
using System;
using IxveNor.Erp.Core.BaseEntities;

namespace IxveNor.Erp.Core.Exceptions
{
    public class BaseEntityException : Exception
    {
        public BaseEntityException(EntityState entityState, ExceptionTypes exceptionType)
        {
            EntityState = entityState;
            ExceptionType = exceptionType;
        }

        public EntityState EntityState { get; }

        /// <summary>
        /// Formats the state, a dash and the kind name, e.g. the state followed by " -
        /// ChangesNotAllowedEntityIsDeleted".
        /// </summary>
        public override string Message
        {
            get
            {
                return string.Format("{0} - {1}", EntityState, ExceptionType);
            }
        }

        public ExceptionTypes ExceptionType { get; }

        public enum ExceptionTypes
        {
            ChangesNotAllowedEntityIsDeleted,
            MarkForDeleteNotAllowedEntityIsNotLoaded,
            DeletedNotAllowedEntityIsNotMarkAsDelete
        }
    }
}

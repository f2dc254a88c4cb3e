/*
 * Gives every entity shared plumbing for reflected property metadata, validation and change
 * tracking. The constructor links the validator to ErrorsChanged and builds a ChangeTracker whose
 * handlers run simple validations before a change and raise the normal and linked property
 * notifications after it. With UseDefaultChangeTracker on, OnPropertyChanged does not raise the
 * notification itself; it resolves the property through MetaInfo and hands it to the tracker,
 * which calls back into OnPropertyChanged(IBaseEntityProperty). Detail entities are whatever
 * BaseEntity items the tracker holds, and HasErrors and GetErrorsInclusiveDetails walk that tree.
 * EntityState is derived from the deletion state, IsLoaded and HasChanges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxveNor.Erp.Core.Attributes;
using IxveNor.Erp.Core.ChangeTracking;
using IxveNor.Erp.Core.Validation;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Collections;
using System.ComponentModel;

namespace IxveNor.Erp.Core.BaseEntities
{
    /// <summary>
    /// Main Entity class for all entities
    /// </summary>
    public abstract class BaseEntity : ExtendableObject, INotifyPropertyChanged, IBaseEntityState, INotifyDataErrorInfo, IChangeTracker
    {
        /// <summary>
        /// Backing field for DeletionState; its setter raises a change so the deletion state flows
        /// through the change tracker like any other property.
        /// </summary>
        private EntityDeletionState _deletionState;
        /// <summary>
        /// Filled on the first GetProperties call and reused after that, so each instance builds
        /// its BaseEntityProperty wrappers only once.
        /// </summary>
        private IList<IBaseEntityProperty> _baseEntityProperties;

        /// <summary>
        /// Attributes added at run time per property name; GetAttributes merges them over the
        /// attributes declared by reflection.
        /// </summary>
        public AttributeList RuntimePropertyAttributes { get; } = new AttributeList();

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseEntity" /> class.
        /// </summary>
        protected BaseEntity()
        {
            // MetaInfo only keeps a reference to this entity and reads ChangeTrackerInternal on
            // demand, so creating it before the tracker is harmless.
            MetaInfo = new BaseEntityInformation(this);
            Validator = new EntityValidator();
            // Forwards each property name the validator reports to ErrorsChanged, which is how
            // INotifyDataErrorInfo consumers learn that GetErrors would now return something
            // different.
            Validator.PropertyValidationChanged += propertyName =>
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));

            // The tracker handlers read IsValidation and IsPropertyChanged when they fire, so
            // changing those flags later still takes effect.
            ChangeTrackerInternal = CreateChangeTracker();
        }

        /// <summary>
        /// Gets the meta information.
        /// </summary>
        /// <value>
        /// The meta information.
        /// </value>
        public BaseEntityInformation MetaInfo { get; }
        /// <summary>
        /// Returns the entity itself; the explicit interface members at the end of the class
        /// forward each call to ChangeTrackerInternal.
        /// </summary>
        public IChangeTracker ChangeTracker { get { return this; } }
        protected ChangeTracker ChangeTrackerInternal { get; }
        /// <summary>
        /// Triggered when a digital property changed
        /// </summary>
        public event Action<BaseEntity, IBaseEntityProperty> BaseEntityPropertyChanged;
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;
        /// <summary>
        /// Shared by all entity types and keyed first by entity type, then by property name; it
        /// stays null until the first AddDefaultValue call.
        /// </summary>
        public static Dictionary<Type, Dictionary<string, DefaultValueAttribute>> DefaultValues { get; private set; }

        /// <summary>
        /// When false, OnPropertyChanged skips the tracker and raises the notification directly, so
        /// no change is recorded and no validation runs.
        /// </summary>
        public bool UseDefaultChangeTracker { get; set; } = true;
        public bool IsValidation { get; set; } = true;
        public bool IsPropertyChanged { get; set; } = true;

        /// <summary>
        /// Deletion state wins over everything else, then loaded entities are split by HasChanges,
        /// and anything not loaded is New. Example: a loaded entity with pending changes that was
        /// marked for deletion reports Delete, not Changed.
        /// </summary>
        public EntityState EntityState
        {
            get
            {
                if (DeletionState == EntityDeletionState.Deleted)
                {
                    return EntityState.Deleted;
                }

                if (DeletionState == EntityDeletionState.MarkAsDelete)
                {
                    return EntityState.Delete;
                }

                if (IsLoaded)
                {
                    if (ChangeTracker.HasChanges == false)
                    {
                        return EntityState.Unchanged;
                    }
                    else
                    {
                        return EntityState.Changed;
                    }
                }

                return EntityState.New;
            }
        }

        /// <summary>
        /// Indicates whether the entity was loaded. An entity that is not loaded is considered new.
        /// </summary>
        protected virtual bool IsLoaded { get; set; }

        /// <summary>
        /// Not picked up by GetProperties, because BaseEntity is abstract, so GetInternalProperties
        /// adds it explicitly so that its OnPropertyChanged call can be resolved.
        /// </summary>
        protected internal EntityDeletionState DeletionState
        {
            get { return _deletionState; }
            set
            {
                _deletionState = value;
                OnPropertyChanged(nameof(DeletionState));
            }
        }

        public void SetEntityStateDelete()
        {
            DeletionState = EntityDeletionState.MarkAsDelete;
        }

        public void ResetEntityDeletionState()
        {
            DeletionState = EntityDeletionState.None;
        }

        /// <summary>
        /// Builds a new list on each access, but the property objects in it are the cached
        /// instances from GetProperties.
        /// </summary>
        public IReadOnlyList<IBaseEntityProperty> Properties
        {
            get { return GetProperties().ToList(); }
        }

        /// <summary>
        /// Allocates a new DeletionState wrapper every time it is read, because
        /// GetInternalProperties builds one on each call.
        /// </summary>
        private IReadOnlyList<IBaseEntityProperty> InternalProperties
        {
            get { return GetInternalProperties().ToList(); }
        }

        public bool HasErrors
        {
            get { return GetHasErrorsInclusiveDetails(); }
        }

        /// <summary>
        /// Gets the validator.
        /// </summary>
        /// <value>
        /// The validator.
        /// </value>
        public EntityValidator Validator { get; }

        /// <summary>
        /// Adds the default value.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="value">The value.</param>
        public static void AddDefaultValue<T>(string propertyName, object value) where T : BaseEntity
        {
            // Replaces any earlier default for the same type and property. Example: calling
            // AddDefaultValue<Order>("Status", 1) and then ("Status", 2) leaves only 2.
            if (DefaultValues == null)
            {
                DefaultValues = new Dictionary<Type, Dictionary<string, DefaultValueAttribute>>();
            }

            if (DefaultValues.ContainsKey(typeof(T)) == false)
            {
                DefaultValues.Add(typeof(T), new Dictionary<string, DefaultValueAttribute>());
            }

            Dictionary<string, DefaultValueAttribute> defaultValues = DefaultValues[typeof(T)];

            if (defaultValues.ContainsKey(propertyName))
            {
                defaultValues.Remove(propertyName);
            }

            defaultValues.Add(propertyName, new DefaultValueAttribute(value));
        }

        /// <summary>
        /// Only this entity's own messages are returned; detail entities are not consulted here.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            return Validator.GetValidationMessagesByProperty(propertyName);
        }

        /// <summary>
        /// Gets the errors inclusive details.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ValidationViolation> GetErrorsInclusiveDetails()
        {
            // Each detail recurses through its own call, and Union drops duplicate violations
            // across the tree.
            IEnumerable<ValidationViolation> violations = Validator.GetValidationMessages();
            return MetaInfo.DetailEntities.Aggregate(violations, (current, entity) => current.Union(entity.GetErrorsInclusiveDetails()));
        }

        /// <summary>
        /// Gets the property.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns></returns>
        public IBaseEntityProperty GetProperty(string propertyName)
        {
            // Matches case-insensitively and returns null when no property has that name.
            return Properties.FirstOrDefault(x => string.Equals(x.Name, propertyName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Interface Implementation of <see cref="IBaseEntityState"/> related to <see cref="IBaseEntityState.GetPropertyByAlternativeName"/>
        /// </summary>
        /// <param name="propertyName">Alternative Name of the Property to find</param>
        public IBaseEntityProperty GetPropertyByAlternativeName(string propertyName)
        {
            // Matches AlternativeName case-insensitively; properties without an alternative name
            // never match a non-null argument.
            return this.Properties.FirstOrDefault(x => string.Equals(x.AlternativeName, propertyName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Gets the attributes.
        /// </summary>
        /// <param name="propertyInfo">The property information.</param>
        /// <returns></returns>
        public IEnumerable<Attribute> GetAttributes(PropertyInfo propertyInfo)
        {
            // Runtime attributes are appended after the declared ones. If an attribute's type does
            // not allow multiple instances, every earlier attribute of exactly that type is
            // removed first, including runtime ones added earlier in this loop. Example: declared
            // [X("a")] plus a runtime X("b") with AllowMultiple false leaves only X("b").
            var attributes = propertyInfo.GetCustomAttributes().ToList();
            // Handle attributes defined in class
            foreach (Attribute runtimeAttribute in RuntimePropertyAttributes.GetAttributes(propertyInfo.Name))
            {
                // "AttributeUsage" only allows for Inherited Attributes and not runtime-defined attributes.
                // Therefore the following work-around is introduce.
                var attributeUsage = runtimeAttribute.GetType().GetCustomAttributes(typeof(AttributeUsageAttribute)).Cast<AttributeUsageAttribute>().FirstOrDefault();
                if (attributeUsage != null
                    && !attributeUsage.AllowMultiple)
                {
                    attributes.RemoveAll(x => x.GetType() == runtimeAttribute.GetType());
                }

                attributes.Add(runtimeAttribute);
            }

            return attributes;
        }
        /// <summary>
        /// Same effect as subscribing to BaseEntityPropertyChanged directly.
        /// </summary>
        public void AddBaseEntityPropertyChangedTrigger(Action<BaseEntity, IBaseEntityProperty> trigger)
        {
            BaseEntityPropertyChanged += trigger;
        }
        public void RemoveBaseEntityPropertyChangedTrigger(Action<BaseEntity, IBaseEntityProperty> trigger)
        {
            BaseEntityPropertyChanged -= trigger;
        }

        /// <summary>
        /// Creates T through its parameterless constructor, applies system defaults, then copies
        /// every readable and writable instance property of this object's runtime type, public or
        /// not, including IsLoaded and DeletionState. Values are assigned as they are, so
        /// reference-typed values end up shared with the source. Excluded names are compared
        /// case-sensitively.
        /// </summary>
        public T Clone<T>(params string[] excludedFieldNames)
            where T : BaseEntity
        {
            T clonedEntity = (T)Activator.CreateInstance(typeof(T));
            SystemDefaultValueSetter.SetSystemDefaultValues(clonedEntity);
            var entityProperties = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(pi => pi.CanWrite && pi.CanRead);

            foreach (var property in entityProperties)
            {
                if (excludedFieldNames.Contains(property.Name))
                {
                    continue;
                }

                var value = property.GetValue(this);
                // Goes through each property's setter, so any notification or tracking logic in
                // the setter runs on the clone.
                property.SetValue(clonedEntity, value);
            }

            return clonedEntity;
        }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <returns></returns>
        protected virtual IEnumerable<IBaseEntityProperty> GetProperties()
        {
            // Built once per instance from the reflected properties and wrapped so every consumer
            // sees the same BaseEntityProperty objects.
            if (_baseEntityProperties == null)
            {
                _baseEntityProperties =
                    GetPropertyInfos()
                    .Select(x => new BaseEntityProperty(this, x))
                    .Cast<IBaseEntityProperty>()
                    .ToList();
            }

            return _baseEntityProperties;
        }

        /// <summary>
        /// Gets the internal properties.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<IBaseEntityProperty> GetInternalProperties()
        {
            List<IBaseEntityProperty> internalProperties = new List<IBaseEntityProperty>();
            // DeletionState is protected internal, so NonPublic is needed to find it.
            PropertyInfo propertyInfo = typeof(BaseEntity).GetProperty(nameof(DeletionState), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            internalProperties.Add(new BaseEntityProperty(this, propertyInfo));
            return GetProperties().Union(internalProperties);
        }

        /// <summary>
        /// Gets the property information.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<PropertyInfo> GetPropertyInfos()
        {
            // Keeps only properties declared on non-abstract types. Example: for Customer :
            // BaseEntity, Customer.Name is included, while MetaInfo or EntityState, declared on
            // the abstract BaseEntity, are left out.
            return GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(x => x.DeclaringType != null && !x.DeclaringType.IsAbstract);
        }
        public bool ShouldSerializeUseDefaultChangeTracker()
        {
            return false;
        }

        /// <summary>
        /// Looks the name up case-sensitively among the internal properties, which include
        /// DeletionState. The actual notification is raised later by the tracker's PropertyChanged
        /// handler.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (UseDefaultChangeTracker)
            {
                IBaseEntityProperty property = MetaInfo.GetInternalProperty(propertyName);
                ChangeTrackerInternal.DetectChange(property);
            }

            else
            {
                base.OnPropertyChanged(propertyName);
            }
        }
        /// <summary>
        /// Lets other types in the assembly raise a change through the same tracker path as a
        /// setter would.
        /// </summary>
        internal void RaisePropertyChanged(string propertyName = null)
        {
            OnPropertyChanged(propertyName);
        }





        /// <summary>
        /// Gets a value indicating whether [get is filtered not read only property] [the specified base entity property].
        /// </summary>
        /// <param name="baseEntityProperty">The base entity property.</param>
        /// <param name="propertyNames">The property names.</param>
        /// <returns>
        ///   <c>true</c> if [get is filtered not read only property] [the specified base entity property]; otherwise, <c>false</c>.
        /// </returns>
        private static bool GetIsFilteredNotReadOnlyProperty(IBaseEntityProperty baseEntityProperty, IEnumerable<string> propertyNames)
        {
            // Read-only properties never qualify. Otherwise the property is matched by
            // AlternativeName if it has one, else by Name, case-insensitively. Example: Name
            // "CustomerName" with AlternativeName "CUST_NAME" matches "cust_name" but not
            // "CustomerName".
            if (baseEntityProperty.IsReadOnly == false)
            {
                string foundPropertyName = baseEntityProperty.AlternativeName ?? baseEntityProperty.Name;
                return propertyNames.Contains(foundPropertyName, StringComparer.OrdinalIgnoreCase);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has errors.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance has errors; otherwise, <c>false</c>.
        /// </value>
        private bool GetHasErrorsInclusiveDetails()
        {
            // Each detail recurses through its own call, so the whole tree is checked, as in
            // GetErrorsInclusiveDetails.
            return GetHasErrors() || MetaInfo.DetailEntities.Any(detailEntity => detailEntity.GetHasErrorsInclusiveDetails());
        }
        /// <summary>
        /// Gets a value indicating whether this instance has errors.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance has errors; otherwise, <c>false</c>.
        /// </value>
        private bool GetHasErrors()
        {
            // Covers only this entity; detail entities are checked by
            // GetHasErrorsInclusiveDetails.
            return Validator.HasValidationMessages;
        }


        /// <summary>
        /// Follows the ShouldSerialize naming pattern, so serializers that honour it skip this
        /// flag; the same holds for the next method and for UseDefaultChangeTracker.
        /// </summary>
        public bool ShouldSerializeIsValidation()
        {
            return false;
        }

        public bool ShouldSerializeIsPropertyChanged()
        {
            return false;
        }
        /// <summary>
        /// Factory Method for <see cref="ChangeTracker"/>
        /// </summary>
        /// <returns></returns>
        private ChangeTracker CreateChangeTracker()
        {
            // DetectChanging fires before a change is recorded and runs only simple validations.
            // PropertyChanged then raises the property's own notification first, followed by those
            // of its linked properties.
            ChangeTracker changeTrackerInternal = new ChangeTracker();
            changeTrackerInternal.DetectChanging += (tracker, property) =>
            {
                if (IsValidation)
                    Validator.ExecuteSimplePropertyValidations(property);
            };

            changeTrackerInternal.PropertyChanged += (tracker, property) =>
            {
                if (IsPropertyChanged)
                {
                    OnPropertyChanged(property);
                    OnLinkedPropertyChanged(property);

                }

            };
            return changeTrackerInternal;
        }


        /// <summary>
        /// Runs only the simple validations, unlike ValidateAllProperties, which runs every
        /// validation on each reflected property.
        /// </summary>
        public void ValidateProperty(string propertyName)
        {
            IBaseEntityProperty property = GetProperty(propertyName);
            Validator.ExecuteSimplePropertyValidations(property);
        }

        public void ValidateAllProperties()
        {
            foreach (var property in GetProperties())
            {
                Validator.ExecuteAllPropertyValidations(property);
            }
        }

        /// <summary>
        /// Wrapper for fetching <see cref="BaseEntityPropertyChanged"/> event
        /// </summary>
        /// <param name="property"></param>
        private void OnPropertyChanged(IBaseEntityProperty property)
        {
            // Raises the standard INotifyPropertyChanged notification first, then the richer event
            // that carries the property object.
            base.OnPropertyChanged(property.Name);
            BaseEntityPropertyChanged?.Invoke(this, property);
        }

        /// <summary>
        /// For each PropertyChangedLinkingAttribute on the changed property, raises a change for
        /// the named property, either on the attribute's Entity or on this entity. That call goes
        /// through OnPropertyChanged(string), so with the default tracker the linked property also
        /// passes through DetectChange.
        /// </summary>
        private void OnLinkedPropertyChanged(IBaseEntityProperty property)
        {
            foreach (PropertyChangedLinkingAttribute chaningAttribute in property.Attributes.Where(attribute => attribute is PropertyChangedLinkingAttribute).Cast<PropertyChangedLinkingAttribute>())
            {
                if (chaningAttribute.Entity != null)
                {
                    chaningAttribute.Entity.OnPropertyChanged(chaningAttribute.PropertyName);
                }
                else
                {
                    OnPropertyChanged(chaningAttribute.PropertyName);
                }
            }
        }


        #region ChangeTracker Interfaces

        /// <summary>
        /// Subscriptions attach straight to the internal tracker, so handlers see its Changed
        /// raises directly.
        /// </summary>
        event Action IChangeTrackerBase.Changed
        {
            add { ChangeTrackerInternal.Changed += value; }
            remove { ChangeTrackerInternal.Changed -= value; }
        }

        bool IChangeTrackerBase.HasChanges => ChangeTrackerInternal.HasChanges;

        void IChangeTrackerBase.ApplyChanges() => ChangeTrackerInternal.ApplyChanges();

        void IChangeTrackerBase.RevertChanges() => ChangeTrackerInternal.RevertChanges();

        IEnumerable<T> IChangeTrackerBase.GetItemsOfType<T>(bool isRecursive) => ChangeTrackerInternal.GetItemsOfType<T>(isRecursive);

        IEnumerable<ChangeTrackerChange> IChangeTrackerBase.GetChanges(bool isRecursive) => ChangeTrackerInternal.GetChanges(isRecursive);

        ChangeTrackerState IChangeTrackerBase.GetCurrentState() => ChangeTrackerInternal.GetCurrentState();

        void IChangeTrackerBase.SetState(ChangeTrackerState newState) => ChangeTrackerInternal.SetState(newState);

        T IChangeTracker.GetOldOrDefaultValue<T>(string propertyName, T defaultValue) => ChangeTrackerInternal.GetOldOrDefaultValue(propertyName, defaultValue);

        bool IChangeTracker.IsPropertyChanged(string propertyName) => ChangeTrackerInternal.IsPropertyChanged(propertyName);

        bool IChangeTracker.IsNotificationEnabled => ChangeTrackerInternal.IsNotificationEnabled;

        void IChangeTracker.StopNotifications() => ChangeTrackerInternal.StopNotifications();

        void IChangeTracker.StartNotifications(bool flushCachedNotification) => ChangeTrackerInternal.StartNotifications(flushCachedNotification);

        /// <summary>
        /// Resolves the name case-insensitively through GetProperty before registering the property
        /// with the tracker.
        /// </summary>
        protected void RegisterTrackableProperty(string propertyName)
        {
            ChangeTrackerInternal.RegisterTrackableProperty(GetProperty(propertyName));
        }
        protected void UnregisterTrackableProperty(string propertyName)
        {
            ChangeTrackerInternal.UnregisterTrackableProperty(GetProperty(propertyName));
        }
        #endregion

        /// <summary>
        /// Gives a view over one entity's tracker and properties, used for detail lookups and for
        /// choosing the columns to insert or update.
        /// </summary>
        public class BaseEntityInformation
        {
            public BaseEntityInformation(BaseEntity entity)
            {
                Entity = entity;
            }
            private BaseEntity Entity { get; }

            /// <summary>
            /// Only the BaseEntity items the tracker holds directly; DetailEntitiesRecursive also
            /// includes their nested items.
            /// </summary>
            public IReadOnlyList<BaseEntity> DetailEntities { get { return Entity.ChangeTrackerInternal.GetItemsOfType<BaseEntity>(false).ToList(); } }

            public IReadOnlyList<BaseEntity> DetailEntitiesRecursive { get { return Entity.ChangeTrackerInternal.GetItemsOfType<BaseEntity>(true).ToList(); } }

            /// <summary>
            /// Every non-read-only property whose name is in the list, primary keys included,
            /// whether or not it changed.
            /// </summary>
            public IEnumerable<IBaseEntityProperty> GetPropertiesForInsert(IReadOnlyList<string> propertyNames)
            {
                return Entity.Properties.Where(x => GetIsFilteredNotReadOnlyProperty(x, propertyNames));
            }

            public IEnumerable<IBaseEntityProperty> GetPropertiesForUpdate(IReadOnlyList<string> propertyNames)
            {
                // Only tracked properties with changes. Once the tracker has been applied, items
                // must also be applied themselves. Primary keys are always left out, and the
                // result is materialized immediately.
                return Entity.ChangeTrackerInternal
                    .TrackedItems
                    .Where(x => x.HasChanges && (Entity.ChangeTrackerInternal.IsApplied == false || x.IsApplied))
                    .Select(x => x.Property)
                    .Where(x => !x.IsPrimary && GetIsFilteredNotReadOnlyProperty(x, propertyNames)).ToList();
            }

            public IEnumerable<IBaseEntityProperty> GetPropertiesForForceUpdate(IReadOnlyList<string> propertyNames)
            {
                // Same filter as GetPropertiesForUpdate without the HasChanges check, so unchanged
                // tracked properties are written too.
                return Entity.ChangeTrackerInternal
                    .TrackedItems
                    .Where(x => Entity.ChangeTrackerInternal.IsApplied == false || x.IsApplied)
                    .Select(x => x.Property)
                    .Where(x => !x.IsPrimary && GetIsFilteredNotReadOnlyProperty(x, propertyNames)).ToList();
            }

            /// <summary>
            /// Gets the internal property.
            /// </summary>
            /// <param name="propertyName">Name of the property.</param>
            /// <returns></returns>
            internal IBaseEntityProperty GetInternalProperty(string propertyName)
            {
                // Compares names exactly, unlike GetProperty, which ignores case.
                return Entity.InternalProperties.FirstOrDefault(x => x.Name == propertyName);
            }

        }

    }
}

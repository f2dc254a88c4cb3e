/*
 * Builds an ERP extra-field entity from Search.CH transfer data. The address table decides the
 * entity type and whether its extra fields come from the Jahr or the Mandant database. The entity,
 * and its memo extra entity where one is set, are initialized through
 * ISearchChExtraFieldInitializer before any value is assigned. Each transfer field is then matched
 * to an entity property by name, and its string value is converted to that property's type.
 */
using IxveNor.EnumMapping;
using System;
using IxveNor.Erp.Core.BaseEntities;
using IxveNor.Erp.Entities.Standard;
using IxveNor.SearchCH.Legacy.Dependencies;
using IxveNor.SearchCH.Transfer;

namespace IxveNor.SearchCH.Legacy.Factories
{
    public class ExtraFieldEntityFactory : IExtraFieldEntityFactory
    {
        public ExtraFieldEntityFactory(ISearchChExtraFieldInitializer searchChExtraFieldInitializer)
        {
            SearchChExtraFieldInitializer = searchChExtraFieldInitializer;
        }

        private ISearchChExtraFieldInitializer SearchChExtraFieldInitializer { get; }

        public ExtraFieldEntity CreateExtraFieldEntity(TransferData transferData)
        {
            ExtraFieldEntity extraFieldEntity;
            bool isJahr;
            // Only JahrMitarbeiterAdressen reads from the Jahr database; the other three tables
            // use the Mandant database.
            switch (transferData.Adresstabelle)
            {
                case Adresstabelle.CrmAdressen:
                    isJahr = false;
                    extraFieldEntity = new CrmAdresseEntity();
                    ((CrmAdresseEntity)extraFieldEntity).MemoExtraEntityInternal = new CrmAdresseExtraEntity();
                    break;
                case Adresstabelle.MitarbeiterAdressen:
                    isJahr = false;
                    extraFieldEntity = new MitarbeiterEntity();
                    // Für die Memoextrafelder muss eine initialisierte MemoParentExtraFieldEntity existieren, da diese von keinem externen Service initialisiert werden können.
                    ((MitarbeiterEntity) extraFieldEntity).MemoExtraEntityInternal = new MitarbeiterExtraEntity();
                    break;
                case Adresstabelle.JahrMitarbeiterAdressen:
                    isJahr = true;
                    extraFieldEntity = new MitarbeiterLohnCHEntity();
                    break;
                case Adresstabelle.Adressen:
                    isJahr = false;
                    extraFieldEntity = new AdresseEntity();
                    break;
                // Any other Adresstabelle value stops here, before any database access.
                default:
                    throw new ArgumentException("Ungültige Adresstabelle");
            }

            // The main entity and then its memo extra entity are both initialized against the
            // database chosen in the switch.
            SearchChExtraFieldInitializer.InitializeExtraFields(extraFieldEntity, isJahr);
            // The pattern match and null check skip the memo step for entities without a memo
            // extra entity; the switch assigns one only for CRM and Mitarbeiter entities.
            if (extraFieldEntity is MemoParentExtraFieldEntity memoParentExtraFieldEntity && memoParentExtraFieldEntity.MemoExtraEntityInternal != null)
            {
                SearchChExtraFieldInitializer.InitializeExtraFields(memoParentExtraFieldEntity.MemoExtraEntityInternal, isJahr);
            }

            // Die Liste der Felder in der Reihenfolge von Search.CH durchgehen
            foreach (TargetTableField targetTableField in transferData.Felder)
            {
                // Eine Property mit dem Namen suchen
                IBaseEntityProperty? property = extraFieldEntity.GetProperty(targetTableField.Name);

                // Fields whose names match no property are ignored. A value that cannot be
                // converted is stored as null, for example Wert "abc" for an int? property.
                if (property != null)
                    property.Value = ConvertStringToType(targetTableField.Wert, property.Type);
            }

            return extraFieldEntity;
        }

        /// <summary>
        /// Nullable targets are converted to their underlying type, for example int? to int. Only
        /// an InvalidCastException or a FormatException yields null; any other conversion error propagates.
        /// </summary>
        private static object? ConvertStringToType(string value, Type type)
        {
            // For int? this yields int, so "42" becomes the boxed int 42; a non-nullable type is
            // used unchanged.
            Type nullableType = Nullable.GetUnderlyingType(type) ?? type;

            try
            {
                // Enums are resolved through EnumMapper by their value, because Convert.ChangeType
                // does not parse strings into enum types. ChangeType converts with the current
                // culture, so the result for "1.5" as decimal depends on the decimal separator in
                // use.
                return nullableType.IsEnum ? EnumMapper.GetEnumItemByValue(nullableType, value) : System.Convert.ChangeType(value, nullableType);
            }
            catch (InvalidCastException)
            {
                return null;
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }
}

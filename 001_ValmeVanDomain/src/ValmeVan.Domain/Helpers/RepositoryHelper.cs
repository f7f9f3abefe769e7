using System.Collections.Generic;
using System.Data.Entity;

namespace ValmeVan.Domain.Helpers
{
    public class RepositoryHelper
    {
        /// <summary>
        /// Измененное поле сущности
        /// </summary>
        public class ChangedProperty
        {
            public string PropertyName { get; set; }
            public object PropertyOldValue { get; set; }
            public object PropertyNewValue { get; set; }
        }

        /// <summary>
        /// Возвращает измененные (но еще не сохраненные) поля сущности, отслеживаемой контекстом
        /// </summary>
        /// <param name="entity">Сущность из контекста</param>
        /// <param name="dc">Контекст</param>
        public List<ChangedProperty> GetUpdatedFields(object entity, DbContext dc)
        {
            var result = new List<ChangedProperty>();
            var entry = dc.Entry(entity);
            foreach (var propertyName in entry.CurrentValues.PropertyNames)
            {
                var oldValue = entry.OriginalValues[propertyName];
                var newValue = entry.CurrentValues[propertyName];
                if (entry.Property(propertyName).IsModified && !Equals(oldValue, newValue))
                {
                    result.Add(new ChangedProperty
                    {
                        PropertyName = propertyName,
                        PropertyOldValue = oldValue,
                        PropertyNewValue = newValue
                    });
                }
            }
            return result;
        }
    }
}

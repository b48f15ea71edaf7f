/*
 * Copies a Binding's settings into a new Binding but leaves out its source, so the copy can be
 * applied to another element and resolve against that element's own data context; a null binding
 * yields null.
 */
using System.Windows.Data;
using JetBrains.Annotations;

namespace Pritelio.Mimelix.Views
{
    public static class BindingExtensions
    {
        [CanBeNull]
        public static Binding CloneWithoutSource([CanBeNull] this Binding binding)
        {
            if (binding == null)
            {
                return null;
            }
            // Source, ElementName and RelativeSource are not set, and reference-type settings such
            // as Converter are the same instances as in the original.
            var clone = new Binding
            {
                AsyncState = binding.AsyncState,
                BindingGroupName = binding.BindingGroupName,
                BindsDirectlyToSource = binding.BindsDirectlyToSource,
                Converter = binding.Converter,
                ConverterCulture = binding.ConverterCulture,
                ConverterParameter = binding.ConverterParameter,
                FallbackValue = binding.FallbackValue,
                IsAsync = binding.IsAsync,
                Mode = binding.Mode,
                NotifyOnSourceUpdated = binding.NotifyOnSourceUpdated,
                NotifyOnTargetUpdated = binding.NotifyOnTargetUpdated,
                NotifyOnValidationError = binding.NotifyOnValidationError,
                Path = binding.Path,
                StringFormat = binding.StringFormat,
                TargetNullValue = binding.TargetNullValue,
                UpdateSourceExceptionFilter = binding.UpdateSourceExceptionFilter,
                UpdateSourceTrigger = binding.UpdateSourceTrigger,
                ValidatesOnDataErrors = binding.ValidatesOnDataErrors,
                ValidatesOnExceptions = binding.ValidatesOnExceptions,
                XPath = binding.XPath,
            };
            // ValidationRules has no setter, so rules are added one by one; the clone shares the
            // rule objects.
            foreach (var validationRule in binding.ValidationRules)
            {
                clone.ValidationRules.Add(validationRule);
            }
            return clone;
        }
    }
}

/*
 * Checks that a multi-binding's values line up one by one with expected types. Value types must
 * match exactly and be non-null; reference types may be null.
 */
namespace Pritelio.Mimelix.Views
{
	using System;
	using System.Linq;
	using System.Windows;

	public static class MultiValueConverterTypesChecker
	{
		public static bool AreValuesExpectedTypes(object[] values, Type[] expectedTypes)
		{
			// In design mode the check always fails, so converters using it can skip real
			// conversion.
			if (DesignerMode.IsActive)
				return false;

			if (values == null)
				return false;
			if (values.Length != expectedTypes.Length)
				return false;

			for (var i = 0; i < values.Length; i++)
			{
				var value = values[i];
				var expectedType = expectedTypes[i];

				if (DependencyProperty.UnsetValue == value)
					return false;
				// An exact type match is required here: for example, a boxed long does not pass
				// where int is expected.
				if (expectedTypes[i].IsValueType)
				{
					if (value == null || value.GetType() != expectedType)
						return false;
				}
				else if (value != null && !expectedType.IsInstanceOfType(value) && !ImplementsInterface(value, expectedType))
				{
					return false;
				}
			}
			return true;
		}

		private static bool ImplementsInterface(object value, Type expectedType)
		{
			return value.GetType().GetInterfaces().Contains(expectedType);
		}
	}
}

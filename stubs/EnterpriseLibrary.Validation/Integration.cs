// Stand-in for Enterprise Library's Validation Application Block: the integration helper through which
// Validize's EnterpriseValidationRule validates one property's value (see Validation.cs).
using System;
using System.ComponentModel;
using System.Globalization;

namespace Microsoft.Practices.EnterpriseLibrary.Validation.Integration {
	public interface IValidationIntegrationProxy {
		object GetRawValue();

		MemberValueAccessBuilder GetMemberValueAccessBuilder();

		void PerformCustomValueConversion(ValueConvertEventArgs e);

		bool ProvidesCustomValueConversion { get; }

		string Ruleset { get; }

		ValidationSpecificationSource SpecificationSource { get; }

		string ValidatedPropertyName { get; }

		Type ValidatedType { get; }
	}

	public class ValueConvertEventArgs : EventArgs {
		public ValueConvertEventArgs(object valueToConvert) {
			ValueToConvert = valueToConvert;
			ConvertedValue = valueToConvert;
		}

		public object ValueToConvert { get; private set; }

		public object ConvertedValue { get; set; }

		/// <summary>
		/// Set by a handler that cannot convert the value; the value then fails validation with this message.
		/// </summary>
		public string ConversionErrorMessage { get; set; }
	}

	public class ValidationIntegrationHelper {
		public ValidationIntegrationHelper(IValidationIntegrationProxy proxy) {
			this.proxy = proxy;
		}

		/// <summary>
		/// The validators of the proxy's property, which read the value through the proxy's own value access;
		/// null where that property has none.
		/// </summary>
		public Validator GetValidator() {
			Validator propertyValidator;
			if (!ValidationFactory.CreatePropertyValidators(proxy.ValidatedType, proxy.Ruleset, proxy.SpecificationSource)
					.TryGetValue(proxy.ValidatedPropertyName, out propertyValidator)) {
				return null;
			}
			var valueAccess = proxy.GetMemberValueAccessBuilder().GetPropertyValueAccess(ValidatedProperty);
			return new ValueAccessValidator(valueAccess, propertyValidator);
		}

		/// <summary>
		/// The proxy's raw value, converted to the property's type by the proxy's own conversion where it has one,
		/// else by that type's TypeConverter.
		/// </summary>
		public bool GetValue(out object value, out string valueAccessFailureMessage) {
			var rawValue = proxy.GetRawValue();
			var propertyType = ValidatedProperty.PropertyType;
			value = rawValue;
			valueAccessFailureMessage = null;
			if (proxy.ProvidesCustomValueConversion) {
				var e = new ValueConvertEventArgs(rawValue);
				proxy.PerformCustomValueConversion(e);
				value = e.ConvertedValue;
				valueAccessFailureMessage = e.ConversionErrorMessage;
				return valueAccessFailureMessage == null;
			}
			if (rawValue == null || propertyType.IsInstanceOfType(rawValue)) {
				return true;
			}
			try {
				value = TypeDescriptor.GetConverter(propertyType).ConvertFrom(null, CultureInfo.CurrentCulture, rawValue);
				return true;
			} catch (Exception e) {
				// converters throw NotSupportedException, or wrap the parse's FormatException in an Exception
				value = null;
				valueAccessFailureMessage = string.Format(CultureInfo.CurrentCulture,
					"The value \"{0}\" could not be converted to {1}: {2}", rawValue, propertyType.Name, e.Message);
				return false;
			}
		}

		private System.Reflection.PropertyInfo ValidatedProperty {
			get { return proxy.ValidatedType.GetProperty(proxy.ValidatedPropertyName); }
		}

		private readonly IValidationIntegrationProxy proxy;
	}
}

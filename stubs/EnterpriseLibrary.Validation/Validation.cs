// Stand-in for Enterprise Library's Validation Application Block (Microsoft.Practices.EnterpriseLibrary.Validation),
// which no registry here serves: only what Validize and the example's business objects call, written from those callers.
// Rules come from the <validation> section of the application's .config file (see ValidationSettings) and from
// self-validation attributes; a ruleset matches by its exact name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
using System.Xml;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace Microsoft.Practices.EnterpriseLibrary.Validation {
	public enum ValidationSpecificationSource {
		Attributes,
		Configuration,
		Both
	}

	public class ValidationResult {
		// target, key, tag and validator describe where the result came from; nothing here reads them
		public ValidationResult(string message, object target, string key, string tag, Validator validator) {
			Message = message;
		}

		/// <summary>
		/// Only the message is kept here; Enterprise Library's ValidationResult also exposes
		/// Target, Key, Tag and Validator.
		/// </summary>
		public string Message { get; private set; }
	}

	public class ValidationResults : IEnumerable<ValidationResult> {
		public bool IsValid {
			get { return results.Count == 0; }
		}

		public void AddResult(ValidationResult result) {
			results.Add(result);
		}

		public void AddAllResults(IEnumerable<ValidationResult> sourceResults) {
			results.AddRange(sourceResults);
		}

		public IEnumerator<ValidationResult> GetEnumerator() {
			return results.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		private readonly List<ValidationResult> results = new List<ValidationResult>();
	}

	public abstract class Validator {
		public ValidationResults Validate(object target) {
			var results = new ValidationResults();
			DoValidate(target, results);
			return results;
		}

		internal abstract void DoValidate(object target, ValidationResults results);
	}

	class CompositeValidator : Validator {
		public CompositeValidator(List<Validator> validators) {
			this.validators = validators;
		}

		internal override void DoValidate(object target, ValidationResults results) {
			foreach (var validator in validators) {
				validator.DoValidate(target, results);
			}
		}

		private readonly List<Validator> validators;
	}

	/// <summary>
	/// Validates the value that a ValueAccess reads from the target; a value that can't be read gives the access's message.
	/// </summary>
	class ValueAccessValidator : Validator {
		public ValueAccessValidator(ValueAccess valueAccess, Validator valueValidator) {
			this.valueAccess = valueAccess;
			this.valueValidator = valueValidator;
		}

		internal override void DoValidate(object target, ValidationResults results) {
			object value;
			string valueAccessFailureMessage;
			if (valueAccess.GetValue(target, out value, out valueAccessFailureMessage)) {
				valueValidator.DoValidate(value, results);
			} else {
				results.AddResult(new ValidationResult(valueAccessFailureMessage, target, null, null, this));
			}
		}

		private readonly ValueAccess valueAccess;
		private readonly Validator valueValidator;
	}

	class SelfValidationValidator : Validator {
		public SelfValidationValidator(MethodInfo method) {
			this.method = method;
		}

		internal override void DoValidate(object target, ValidationResults results) {
			method.Invoke(target, new object[] { results });
		}

		private readonly MethodInfo method;
	}

	public abstract class ValueAccess {
		public abstract bool GetValue(object source, out object value, out string valueAccessFailureMessage);

		public abstract string Key { get; }
	}

	class PropertyValueAccess : ValueAccess {
		public PropertyValueAccess(PropertyInfo property) {
			this.property = property;
		}

		public override bool GetValue(object source, out object value, out string valueAccessFailureMessage) {
			value = property.GetValue(source, null);
			valueAccessFailureMessage = null;
			return true;
		}

		public override string Key {
			get { return property.Name; }
		}

		private readonly PropertyInfo property;
	}

	public abstract class MemberValueAccessBuilder {
		public ValueAccess GetPropertyValueAccess(PropertyInfo propertyInfo) {
			return DoGetPropertyValueAccess(propertyInfo);
		}

		protected abstract ValueAccess DoGetFieldValueAccess(FieldInfo fieldInfo);

		protected abstract ValueAccess DoGetMethodValueAccess(MethodInfo methodInfo);

		protected abstract ValueAccess DoGetPropertyValueAccess(PropertyInfo propertyInfo);
	}

	public static class ValidationFactory {
		public static Validator CreateValidatorFromAttributes(Type type, string ruleset) {
			return CreateValidator(type, ruleset, ValidationSpecificationSource.Attributes);
		}

		public static Validator CreateValidatorFromConfiguration(Type type, string ruleset) {
			return CreateValidator(type, ruleset, ValidationSpecificationSource.Configuration);
		}

		public static Validator CreateValidator(Type type, string ruleset) {
			return CreateValidator(type, ruleset, ValidationSpecificationSource.Both);
		}

		internal static Validator CreateValidator(Type type, string ruleset, ValidationSpecificationSource source) {
			var validators = new List<Validator>();
			foreach (var propertyValidator in CreatePropertyValidators(type, ruleset, source)) {
				validators.Add(new ValueAccessValidator(new PropertyValueAccess(type.GetProperty(propertyValidator.Key)), propertyValidator.Value));
			}
			if (source != ValidationSpecificationSource.Configuration && type.IsDefined(typeof(HasSelfValidationAttribute), true)) {
				foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					foreach (SelfValidationAttribute attribute in method.GetCustomAttributes(typeof(SelfValidationAttribute), true)) {
						if (attribute.Ruleset == ruleset) {
							validators.Add(new SelfValidationValidator(method));
						}
					}
				}
			}
			return new CompositeValidator(validators);
		}

		/// <summary>
		/// The validators of each property that the configuration names for the type and ruleset, by property name.
		/// Attributes name no property validators here, only self-validation.
		/// </summary>
		internal static Dictionary<string, Validator> CreatePropertyValidators(Type type, string ruleset, ValidationSpecificationSource source) {
			var propertyValidators = new Dictionary<string, Validator>();
			var section = ConfigurationManager.GetSection("validation") as XmlNode;
			if (source == ValidationSpecificationSource.Attributes || section == null) {
				return propertyValidators;
			}
			var path = string.Format("type[@name='{0}']/ruleset[@name='{1}']/property", type.FullName, ruleset);
			foreach (XmlElement property in section.SelectNodes(path)) {
				var validators = new List<Validator>();
				foreach (XmlElement validator in property.SelectNodes("validator")) {
					validators.Add(CreateConfiguredValidator(validator, ruleset));
				}
				propertyValidators.Add(property.GetAttribute("name"), new CompositeValidator(validators));
			}
			return propertyValidators;
		}

		static Validator CreateConfiguredValidator(XmlElement validator, string ruleset) {
			switch (validator.GetAttribute("type")) {
				case "EnumConversion":
					return new EnumConversionValidator(Type.GetType(validator.GetAttribute("enumType"), true), validator.GetAttribute("message"));
				case "Object":
					return new ObjectValidator(ruleset);
				default:
					throw new ConfigurationErrorsException(string.Format("Unknown validator type \"{0}\".", validator.GetAttribute("type")));
			}
		}
	}

	/// <summary>
	/// Handler of the application configuration file's validation section, declared there as
	/// &lt;section name="validation" type="Microsoft.Practices.EnterpriseLibrary.Validation.ValidationSettings, Microsoft.Practices.EnterpriseLibrary.Validation" /&gt;.
	/// The section holds type elements (name: the type's full name), each with ruleset elements (name), each with
	/// property elements (name), each with validator elements: type="EnumConversion" with enumType (an assembly-qualified
	/// enum type name) and message, or type="Object".
	/// </summary>
	public class ValidationSettings : IConfigurationSectionHandler {
		public object Create(object parent, object configContext, XmlNode section) {
			return section;
		}
	}
}

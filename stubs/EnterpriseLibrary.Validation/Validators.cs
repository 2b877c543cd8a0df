// Stand-in for Enterprise Library's Validation Application Block: the validators and self-validation attributes
// that the example's rules use (see Validation.cs).
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators {
	[AttributeUsage(AttributeTargets.Class)]
	public class HasSelfValidationAttribute : Attribute {
	}

	/// <summary>
	/// Marks a void M(ValidationResults) method that validates its object for the ruleset.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class SelfValidationAttribute : Attribute {
		public string Ruleset { get; set; }
	}

	/// <summary>
	/// The value must be the name of one of the enum type's values.
	/// </summary>
	public class EnumConversionValidator : Validator {
		public EnumConversionValidator(Type enumType, string message) {
			this.enumType = enumType;
			this.message = message;
		}

		internal override void DoValidate(object target, ValidationResults results) {
			var name = target as string;
			if (name == null || !Enum.IsDefined(enumType, name)) {
				results.AddResult(new ValidationResult(message, target, null, null, this));
			}
		}

		private readonly Type enumType;
		private readonly string message;
	}

	/// <summary>
	/// Validates the value as an object of its own type, from attributes and configuration, with the same ruleset;
	/// a null value has nothing to validate.
	/// </summary>
	public class ObjectValidator : Validator {
		public ObjectValidator(string ruleset) {
			this.ruleset = ruleset;
		}

		internal override void DoValidate(object target, ValidationResults results) {
			if (target != null) {
				ValidationFactory.CreateValidator(target.GetType(), ruleset).DoValidate(target, results);
			}
		}

		private readonly string ruleset;
	}
}
